/*
 * Wraps Google Play Games sign-in and leaderboard reporting. Init activates the platform so later
 * Social calls go through it. Two boolean keys in the UDM store record whether the player was
 * asked to sign in and the result of the last login. Scores are reported only while the player is
 * authenticated.
 */
using System;
using UnityEngine;

namespace LORVINEX
{
	// http://forum.unity3d.com/threads/a-simple-unity5-google-play-services-signin-tutorial.381036/
	public static class GPHelper
	{

		public static void Init()
		{
			GooglePlayGames.PlayGamesPlatform.Activate ();
		}

		public static bool IsAsked()
		{
			return GameMgr.GetUDM ().GetBool ("GooglePlayAsk", false);
		}

		public static void SetAsked(bool asked)
		{
			GameMgr.GetUDM ().SetBool ("GooglePlayAsk", asked);
		}

		public static bool IsLoggedIn()
		{			
			return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated ();
		}

		public static void LogIn(Action<bool>  callback)
		{
			// Authentication completes asynchronously. The result is saved before it is passed on,
			// and a null callback is allowed.
			GooglePlayGames.PlayGamesPlatform.Instance.Authenticate (new Action<bool>((success) => {
				Util.Log("Google play authenticate = "+ success);
				GameMgr.GetUDM().SetBool("GooglePlayIsLoggedIn", success);

				if(callback != null)
					callback(success);
			

			}));
		
		}

		public static void LogOut()
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
			GameMgr.GetUDM ().SetBool ("GooglePlayIsLoggedIn", false);
		}

		public static void ShowLeaderboardUI()
		{
			// https://developers.google.com/games/services/unity/structure#leaderboards
			// https://developers.google.com/games/services/unity/leaderboards
			UnityEngine.Social.ShowLeaderboardUI ();
		}

		public static void UpdateScore(WorldCity city, int score)
		{
			// Don't report score if not logged in
			if (!IsLoggedIn ())
				return;

			// Get DataGPLeaderboard instance
			DataGPLeaderboard gpLeaderboard = DataGPLeaderboard.GetInstance ();
			if (gpLeaderboard == null)
				return;

			// Find CITY and post to leaderboard
			foreach (DataGPLeaderboard.Level dgpLevel in gpLeaderboard.levels) {
				// Every entry that matches the city is reported, so the score goes to each of its
				// leaderboard ids; the result callback only logs.
				if (dgpLevel.city != city) // Only report score for active city
					continue;

				UnityEngine.Social.ReportScore (score, dgpLevel.id, new Action<bool>((success) => {
					if (success) {
						Util.Log("ReportScore - success");
					} else {
						Util.LogWarning("ReportScore - failed");
					}
				}));
				

			}

		}
	}
}
