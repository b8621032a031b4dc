using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The summary's experience bar. Initialize banks the run's BufferedExperience into the stored
	/// PlayerExperience, raises the level while it reaches the next level's need (below levelCap),
	/// and shows the experience into the current level over that level's need.
	/// </summary>
	public class ExperienceBar : MonoBehaviour
	{
		public void Initialize()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			DataConstants dc = GameMgr.Instance.GetDataConstants();
			int exp = udm.GetInt("PlayerExperience", 0) + udm.GetInt("BufferedExperience", 0);
			udm.SetInt("BufferedExperience", 0);

			int level = udm.GetPlayerLevel();
			while (level < dc.levelCap && exp >= GetLevelNeed(dc, level))
			{
				exp -= GetLevelNeed(dc, level);
				level++;
				LevelUp(dc, level);
			}
			udm.SetInt("PlayerExperience", exp);

			// The summary sets the bar while it is still inactive.
			foreach (UIProgressBar bar in GetComponentsInChildren<UIProgressBar>(true))
			{
				bar.value = (float)exp / GetLevelNeed(dc, level);
			}
		}

		/// <summary>The experience to go from level to level + 1.</summary>
		private static int GetLevelNeed(DataConstants dc, int level)
		{
			return dc.levelUpCoeffA * level * level + dc.levelUpCoeffB * level + dc.levelUpCoeffC;
		}

		private void LevelUp(DataConstants dc, int level)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetInt("PlayerLevel", level);
			udm.SetInt("RunsSinceLevelUp", 0);
			udm.AddInt("TotalCoins", dc.levelUpRewardMult * level, false);
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.PlayerLevelUp, this);

			foreach (DataLevelRewards.Info info in GameMgr.Instance.GetDataLevelRewards().infoSet)
			{
				if (info.GetLevelReq() == level)
				{
					Hashtable param = new Hashtable();
					param.Add("rewardinfo", info);
					GameMgr.Instance.GetUIMgr().ShowUI("UIReward", param);
				}
			}
		}
	}
}
