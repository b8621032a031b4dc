namespace LORVINEX
{
	/// <summary>
	/// Null is 0, so an unset mode reads as Null.
	/// </summary>
	public enum PlatformBarMode
	{
		Null,
		LoggedIn
	}
}
