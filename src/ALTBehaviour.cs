using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Common base of the game's scripts: short ways to the managers GameMgr owns. Each returns
	/// null when there is no GameMgr. Declares no engine messages, so subclasses keep their own.
	/// </summary>
	public class ALTBehaviour : MonoBehaviour
	{
		public NotifyMgr GetNotifyMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetNotifyMgr() : null;
		}

		public UIMgr GetUIMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetUIMgr() : null;
		}

		public GameStateMgr GetGameStateMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetGameStateMgr() : null;
		}

		public UserDataMgr GetUserDataMgr()
		{
			return GameMgr.GetUDM();
		}

		public AudioMgr GetAudioMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetAudioMgr() : null;
		}

		public TutorialMgr GetTutorialMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetTutorialMgr() : null;
		}

		public AchievementMgr GetAchievementMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetAchievementMgr() : null;
		}

		public InventoryMgr GetInventoryMgr()
		{
			return GameMgr.Instance != null ? GameMgr.Instance.GetInventoryMgr() : null;
		}
	}
}
