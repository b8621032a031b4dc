using System;

namespace LORVINEX
{
	[Serializable]
	public class MinMaxF
	{
		public float min;
		public float max;

		public MinMaxF(float min, float max)
		{
			this.min = min;
			this.max = max;
		}

		/// <summary>
		/// A whole number from min to max, both included.
		/// </summary>
		public int GetRandomInt()
		{
			return UnityEngine.Random.Range((int)min, (int)max + 1);
		}
	}
}
