/*
 * Fills the leaderboard's child check items from the achievement manager's current list each time
 * the panel is enabled. It listens for three notifications while enabled and removes those
 * listeners on disable. Items are matched to goals by index.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UILeaderboard : ALTBehaviour 
	{
		void OnEnable()
		{
			UpdateLeaderboard();
			
			if(GetNotifyMgr() != null)
			{
				GetNotifyMgr().AddListener(NotifyType.PlayerPrefsReset, OnNeedUpdate);
				GetNotifyMgr().AddListener(NotifyType.UpdateGoals, OnNeedUpdate);
				GetNotifyMgr().AddListener(NotifyType.PlayerLevelUp, OnNeedUpdate);
			}
		}
		
		void OnDisable()
		{
			if(GetNotifyMgr() != null)
			{
				GetNotifyMgr().RemoveListener(NotifyType.PlayerPrefsReset, OnNeedUpdate);
				GetNotifyMgr().RemoveListener(NotifyType.UpdateGoals, OnNeedUpdate);
				GetNotifyMgr().RemoveListener(NotifyType.PlayerLevelUp, OnNeedUpdate);
			}
		}
		
		void OnNeedUpdate(Notify n)
		{
		}

		void UpdateLeaderboard()
		{
			// The true argument includes inactive children, which matters because every item is
			// hidden below and would otherwise be missed on the next refresh.
			var items = GetComponentsInChildren<UIGoalsCheckItem>(true);
			// Returning here, before the hide loop, leaves the items as they were.
			if(GetAchievementMgr() == null)
				return;

			foreach(var item in items)
				NGUITools.SetActive(item.gameObject, false);

			var goals = GetAchievementMgr().GetCurrentList();
			for(int i = 0; i < goals.Length; i++)
			{
				var data = goals[i];
				if(data == null)
					continue;

				// Goals beyond the number of items are not shown, and a null goal leaves its item
				// hidden.
				if(items.Length <= i || items[i] == null)
					continue;

				var item = items[i];
				NGUITools.SetActive(item.gameObject, true);

				if(item.label != null)
					item.label.text = data.GetLocDesc();

				if(item.check != null)
					NGUITools.SetActive(item.check.gameObject, data.IsCompleted());

				// A completed goal shows its check and is marked completed; otherwise the tracker
				// gets the goal's debug tracking and target values.
				if(data.IsCompleted())
				{
					item.SetCompleted();
				}
				else
				{
					item.UpdateTracker(data.debugTrackValue, data.debugTargetValue);
				}
			}
		}
	}
}
