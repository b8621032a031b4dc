using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// "prerun": writes the run's starting values, loads the run world the first time (PreRunLoader,
	/// whose progress it logs), then goes on to "run".
	/// </summary>
	public class GSPreRun : GameState
	{
		private PreRunLoader loader;

		public override void Enter()
		{
			base.Enter();

			// A target of -1 marks an endless run (UIWorldMap); the generator reads the bool.
			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetBool("RunIsEndlessMode", udm.GetInt("RunLevelTargetDistance", 0) == -1);
			udm.SetInt("ReviveCountThisRun", 1);
			udm.SetInt("BufferedExperience", 0);

			// The run scene is loaded once: it stays under GameMgr between runs.
			loader = null;
			if (GameMgr.Instance.GetComponentsInChildren<RunnerGround>(true).Length == 0)
			{
				loader = GameMgr.Instance.GetComponent<PreRunLoader>();
				GameMgr.Instance.GetNotifyMgr().AddListener(NotifyType.PreRunProgress, OnProgress);
				loader.Load();
			}
		}

		public override void Update()
		{
			base.Update();
			if (loader == null || loader.IsDone())
			{
				GetGameStateMgr().SetState("run");
			}
		}

		public override void Exit()
		{
			GameMgr.Instance.GetNotifyMgr().RemoveListener(NotifyType.PreRunProgress, OnProgress);
			base.Exit();
		}

		private void OnProgress(Notify n)
		{
			Util.Log("PreRunProgress " + n.data["progress"]);
		}
	}
}
