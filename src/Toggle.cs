namespace LORVINEX
{
	/// <summary>
	/// Stored as an int under "RightTapMode".
	/// </summary>
	public enum Toggle
	{
		OFF,
		ON
	}
}
