// Stand-in for UnityEngine.Social (backed by Google Play Games): nothing is signed in, reports answer false.
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static void ShowLeaderboardUI()
		{
			Debug.Log("Social: no leaderboard UI (not signed in)");
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Debug.Log("Social: ReportScore " + score + " to " + board + " failed (not signed in)");
			if (callback != null)
				callback(false);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social: ReportProgress " + achievementID + " failed (not signed in)");
			if (callback != null)
				callback(false);
		}
	}
}
