namespace LORVINEX
{
	/// <summary>
	/// Run types first, then robot, in the order of ResourcesData's lists.
	/// </summary>
	public enum ResourcesType
	{
		RunData,
		RunSection,
		RunTheme,
		RunChar,
		RobotData,
		RobotTheme,
		RobotChar
	}
}
