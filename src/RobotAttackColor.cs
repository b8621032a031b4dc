namespace LORVINEX
{
	/// <summary>
	/// Red is 0, the value of an unset color.
	/// </summary>
	public enum RobotAttackColor
	{
		Red,
		Green,
		Blue,
		Yellow,
		Pink
	}
}
