using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Holds the DataAchievement components, which register themselves in Start. The goals of a
	/// level are the achievements that are not hidden and count at that level or at any level.
	/// </summary>
	public class AchievementMgr
	{
		private List<DataAchievement> achievements = new List<DataAchievement>();

		public void Register(DataAchievement da)
		{
			if (da != null && !achievements.Contains(da))
			{
				achievements.Add(da);
			}
		}

		/// <summary>
		/// The goals of the current PlayerLevel, in registration order.
		/// </summary>
		public DataAchievement[] GetCurrentList()
		{
			return GetGoals(-1).ToArray();
		}

		/// <summary>
		/// True once every goal of the level is completed; -1 means the current level. A level
		/// without goals is not complete.
		/// </summary>
		public bool IsLevelComplete(int level)
		{
			List<DataAchievement> goals = GetGoals(level);
			if (goals.Count == 0)
			{
				return false;
			}
			foreach (DataAchievement da in goals)
			{
				if (!da.IsCompleted())
				{
					return false;
				}
			}
			return true;
		}

		private List<DataAchievement> GetGoals(int level)
		{
			if (level < 0)
			{
				level = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			}
			achievements.RemoveAll(da => da == null);
			return achievements.FindAll(da => !da.hidden && (da.playerLevel == -1 || da.playerLevel == level));
		}
	}
}
