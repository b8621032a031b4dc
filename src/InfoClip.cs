using System;
using UnityEngine;

namespace LORVINEX
{
	[Serializable]
	public class InfoClip
	{
		public AudioClip clip;
		public float volume = 1f;
	}
}
