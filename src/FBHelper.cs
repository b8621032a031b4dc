namespace LORVINEX
{
	/// <summary>
	/// Facebook sign-in. There is no Facebook SDK here, so the player is never signed in.
	/// </summary>
	public static class FBHelper
	{
		public static bool IsLoggedIn()
		{
			return false;
		}
	}
}
