namespace LORVINEX
{
	/// <summary>
	/// Stored as an int in user data.
	/// </summary>
	public enum AchievementState
	{
		None,
		Started,
		Completed
	}
}
