// Stand-in for Google Play Games: the player is never signed in, so sign-in and reports answer false.
using System;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		static PlayGamesPlatform instance;

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
					instance = new PlayGamesPlatform();
				return instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Debug.Log("PlayGamesPlatform: activated (offline)");
			return Instance;
		}

		public bool IsAuthenticated()
		{
			return false;
		}

		/// <summary>
		/// The real sign-in runs asynchronously and answers later. Here the callback runs
		/// synchronously, before Authenticate returns.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			Debug.Log("PlayGamesPlatform: sign-in unavailable");
			if (callback != null)
				callback(false);
		}

		public void SignOut()
		{
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			Debug.Log("PlayGamesPlatform: IncrementAchievement " + achievementID + " failed (not signed in)");
			if (callback != null)
				callback(false);
		}
	}
}
