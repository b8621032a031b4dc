namespace LORVINEX
{
	/// <summary>
	/// Contiguous from None = 0: the world map loops over 1..Length-1.
	/// </summary>
	public enum WorldCity
	{
		None,
		Beach,
		DustyDunes,
		FrostValley,
		GreatJungle,
		LavaLands,
		SilverCity,
		Technopolis,
		WallOfOrient
	}
}
