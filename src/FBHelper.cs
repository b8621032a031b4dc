namespace LORVINEX
{
	/// <summary>
	/// Facebook sign-in. There is no Facebook SDK; the platform sign-in answers for it.
	/// </summary>
	public static class FBHelper
	{
		public static bool IsLoggedIn()
		{
			return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
		}
	}
}
