using System;

namespace LORVINEX
{
	/// <summary>
	/// A prize set in the inspector: what kind and how many.
	/// </summary>
	[Serializable]
	public class PrizeData
	{
		public PrizeType type = PrizeType.Coins;
		public int amount;
	}
}
