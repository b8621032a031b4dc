namespace LORVINEX
{

	using System;
	
	using UnityEngine;
	
	
	/// <summary>
	/// Class DataSkinSet
	/// Important: Classes must be serialisable, or they will be saved as null.
	/// </summary>
	[Serializable]
	public class DataSkinSet
	{
		/// <summary>
		/// Private but serialized, so the inspector sets them while code can only read them. type
		/// defaults to MinionSkin.
		/// </summary>
		[SerializeField]
		private string setName;
		[SerializeField]
		private SkinType type = LORVINEX.SkinType.MinionSkin;
		[SerializeField]
		private GameObject[] skinParts;

		
		public string SetName {
			get {
				return setName;
			}
		}
		
		public GameObject[] SkinParts {
			get {
				return skinParts;
			}
		}
		
		public SkinType SkinType {
			get {
				return type;
			}
		}
	}
}
