namespace LORVINEX
{
	/// <summary>
	/// How an achievement condition reacts to its notification; names are part of user-data keys.
	/// </summary>
	public enum AchievementCondType
	{
		Start,
		Track,
		Reset
	}
}
