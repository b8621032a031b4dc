using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Base of one game state (GSLoading, GSWorldMap, GSPreRun, GSRun, GSPreRobot, GSRobot).
	/// GameStateMgr calls Enter, Update every frame, and Exit.
	/// </summary>
	public class GameState
	{
		public GameObject goBase{get;set;}

		protected float timeElapsed;

		public UIMgr GetUIMgr()
		{
			return GameMgr.Instance.GetUIMgr();
		}

		public GameStateMgr GetGameStateMgr()
		{
			return GameMgr.Instance.GetGameStateMgr();
		}

		/// <summary>
		/// Adds, or removes, each handler as a listener of the notification at the same index.
		/// </summary>
		protected void SetListeners(bool add, NotifyType[] types, NotifyCallback[] handlers)
		{
			NotifyMgr nm = GameMgr.Instance.GetNotifyMgr();
			for(int i = 0; i < types.Length; i++)
			{
				if(add)
					nm.AddListener(types[i], handlers[i]);
				else
					nm.RemoveListener(types[i], handlers[i]);
			}
		}

		public virtual void Enter()
		{
			timeElapsed = 0;
		}

		public virtual void Update()
		{
			timeElapsed += Time.deltaTime;
		}

		public virtual void Exit(){}

		public virtual GameObject GetPlayerGO()
		{
			return null;
		}

		/// <summary>
		/// True while the player is playing; GameStateMgr counts the playing time over such frames.
		/// </summary>
		public virtual bool IsPlaying()
		{
			return true;
		}

		/// <summary>
		/// Seconds since the state was entered (scaled time).
		/// </summary>
		public float GetTimeElapsed()
		{
			return timeElapsed;
		}

		/// <summary>
		/// Playing time, this session, since the player last levelled up (or since the start).
		/// </summary>
		public float GetTimeSinceLevelUp()
		{
			return GetGameStateMgr().GetTimeSinceLevelUp();
		}
	}
}
