namespace LORVINEX
{
	/// <summary>
	/// Remote config sends these as ints, in this order.
	/// </summary>
	public enum PrizeType
	{
		None,
		Coins,
		Gems,
		Item,
		Physical
	}
}
