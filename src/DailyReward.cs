using System;
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Tracks a consecutive-day login streak as a stored start date plus a count of days already
	/// rewarded.
	/// </summary>
	public class DailyReward
	{
		private bool initDone = false;
		private bool rewardExists = false;

		public DailyReward ()
		{

		}

		// Return TRUE if reward exists
		public bool Exists()
		{
			// Only run the code below once per application run!
			if (initDone)
				return this.rewardExists;

			// Set before the checks so every later call this run returns the cached result, even
			// after an early return.
			initDone = true;
			this.rewardExists = false;

			// Check if keys are valid first
			if(!GameMgr.GetUDM().HasKey("DailyRewardStartY")
				|| !GameMgr.GetUDM().HasKey("DailyRewardStartM")
				|| !GameMgr.GetUDM().HasKey("DailyRewardStartD")
				|| !GameMgr.GetUDM().HasKey("DailyRewardCount"))
			{
				Util.Log("Daily reward record is invalid, reset");
				this.Reset();
				return this.rewardExists;
			}

			int sY = GameMgr.GetUDM().GetInt("DailyRewardStartY",0);
			int sM = GameMgr.GetUDM().GetInt("DailyRewardStartM",0);
			int sD = GameMgr.GetUDM().GetInt("DailyRewardStartD",0);
			int iCount = GameMgr.GetUDM().GetInt("DailyRewardCount", 0);

			DateTime dtNow = DateTime.Now.Date;
			DateTime dtStart = new DateTime(sY, sM, sD);
			// The day the next reward falls due, minus one: start 10th with count 2 gives the
			// 12th, and today being the 13th means one day passed.
			DateTime dtStartPlusCount = dtStart + new TimeSpan (1 * iCount, 0, 0, 0);

			TimeSpan diff = dtNow - dtStartPlusCount;
			int diffDays = diff.Days;

			Util.Log ("Date today " + dtNow.ToString ());
			Util.Log ("Date previous " + dtStartPlusCount.ToString ());
			Util.Log ("Diff days " + diffDays.ToString ());

			if (diffDays == 0) {
				Util.Log ("Same date as before, do nothing");
				return this.rewardExists; // Same date as before
			}

			// A clock set back before the recorded date restarts the streak from today with no
			// reward.
			if (diffDays < 0) {
				this.Reset ();
				Util.Log ("Previous date was bigger than today. CHEATER!");
				return this.rewardExists; // DateTime cannot be smaller than previous DateTime
			}

			this.rewardExists = true;
			// Exactly one day keeps the streak; a longer gap restarts it as day 1 but still grants
			// a reward.
			if (diff.Days == 1) {
				Util.Log ("Player has a daily reward. Day " + (iCount + 1));
			} else {
				Util.Log ("Player has a daily reward. Day 1");
				this.ResetToYesterday ();
			}

			return this.rewardExists;
		}

		private void Reset()
		{
			this.SetStartDay (DateTime.Now);
		}

		// Since we have to increment the day ONLY by 1 day
		private void ResetToYesterday()
		{
			this.SetStartDay (DateTime.Now.AddDays (-1));
		}

		// Set the start day and reset count
		private void SetStartDay(DateTime dt)
		{
			Util.Log("SetStartDay "+ dt.ToString());
			GameMgr.GetUDM().SetInt("DailyRewardStartY",dt.Year);
			GameMgr.GetUDM().SetInt("DailyRewardStartM",dt.Month);
			GameMgr.GetUDM().SetInt("DailyRewardStartD",dt.Day);
			GameMgr.GetUDM().SetInt("DailyRewardCount",0);
		}

		public void Show()
		{
			if (!this.Exists ())
				return; // Nothing to do if reward does not exist

			int days = GameMgr.GetUDM().GetInt("DailyRewardCount", 0);

			// Setup parameter
			Hashtable hashParam = new Hashtable ();
			hashParam.Add ("days", days);

			// Show Daily Reward UI
			if (GameMgr.Instance != null) {
				UIMgr ui = GameMgr.Instance.GetUIMgr ();
				if (ui != null) {
					ui.ShowUI ("UIDailyReward", hashParam);
				}
			}
		}

		public void Given()
		{
			// Clearing the cache and advancing the count moves the due date forward one day.
			this.rewardExists = false; // Only given once a day

			int iCount = GameMgr.GetUDM().GetInt("DailyRewardCount",0) + 1;
			GameMgr.GetUDM().SetInt("DailyRewardCount",iCount);
		}

		// Return number of seconds to next day
		public int GetSecondsToNextDay()
		{
			DateTime dtNow = DateTime.Now;
			DateTime dtNowDate = dtNow.Date;
			DateTime dtNextDay = dtNowDate.AddDays (1);
			TimeSpan diff = dtNextDay - dtNow;

			// Seconds until local midnight, truncated toward zero.
			return (int)diff.TotalSeconds;
		}

	}
}
