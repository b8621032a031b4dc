using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The run game state ("run"). The run data objects (each with a DataProcHolder) are kept in
	/// runData, filled by the loading state.
	/// The run world (the child of GameMgr that PreRunLoader brought in) holds the runners and the
	/// section generators; Enter activates it, Exit deactivates it. A run: the ground generators
	/// start, RunGenerateFinished shows UITapToStart, the first tap (once released) posts
	/// RunPlayerStartRun; a death shows UIRevive; the target distance ends the run as a win.
	/// The vehicle item hands the run to the vehicle (SetRunnerPlane): the sky plane until the
	/// vehicle is dead, by fuel (a win) or a crash. An endless run then goes on on the ground; a run
	/// to a kaiju shows UIVehicleSummary, whose continue leads to the robot fight.
	/// </summary>
	public class GSRun : GameState
	{
		public static GameObject[] runData = new GameObject[0];

		/// <summary>Seconds the runner runs on past the end, then seconds stopped before the summary.</summary>
		private const float END_RUNOUT = 1f;
		private const float END_SUMMARY = 1f;
		private static readonly string[] RUN_SCREENS = { "UINemesisHUD", "UITapToStart", "UIRevive", "UIPause", "UIStageSummary", "UIPlayerDeathSummary" };

		private RunnerPlane runnerPlane;

		private GameObject world;
		private RunnerGround runnerGround;
		private RunnerSky runnerSky;
		private GenerateSectionNew[] generators;
		private GenerateSectionNew skyGenerator;
		private GameObject runDataObject;
		private GameObject playerGO;
		private Vector3 runnerStart;

		private bool waitTap;
		private bool tapped;
		private bool running;
		private bool reviving;
		private bool retrying;
		/// <summary>The vehicle was enabled and starts running on the next frame, after its Start.</summary>
		private bool skyStarting;
		private bool vehicleExpired;
		/// <summary>Seconds since RunEndReached; negative before.</summary>
		private float endTime;

		public static GameObject GetRunDataObject(int index)
		{
			return index >= 0 && index < runData.Length ? runData[index] : null;
		}

		public static int GetRunDataCount()
		{
			return runData.Length;
		}

		/// <summary>The run distance to a fight's kaiju: its base distance target.</summary>
		public static int GetDistanceToKaiju(string fightName, int baseDistance)
		{
			return baseDistance;
		}

		public override void Enter()
		{
			base.Enter();
			if (world == null)
			{
				FindWorld();
			}
			world.SetActive(true);
			SetListeners(true);
			GetUIMgr().ShowUI("UINemesisHUD");
			BeginRun();
		}

		public override void Update()
		{
			base.Update();

			// The retry restarts the run once every listener has had the retry (the vehicle first
			// takes back its coins from CurrentCoins).
			if (retrying)
			{
				retrying = false;
				BeginRun();
			}

			if (skyStarting)
			{
				skyStarting = false;
				PostPlayerChanged(RunnerPlane.Sky, runnerSky);
				runnerSky.StartRun();
			}

			// The tap that starts the run is released first, so the runner does not take it as a jump.
			if (tapped && Input.touchCount == 0 && !Input.anyKey)
			{
				tapped = false;
				waitTap = false;
				running = true;
				StartRunner();

				UserDataMgr udm = GameMgr.GetUDM();
				udm.AddInt("PlayCountRun", 1, false);
				udm.AddInt("RunsSinceLevelUp", 1, false);
				GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunPlayCountUpdate, this);
			}

			// A revived runner waits in Stop for the next start.
			if (reviving && GetRunner().IsStop())
			{
				reviving = false;
				StartRunner();
			}

			if (running && endTime < 0f && runnerPlane != RunnerPlane.Sky && DistanceReached())
			{
				endTime = 0f;
				GameMgr.GetUDM().SetInt("TutorialRunDone", 1);
				GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunEndReached, this);
			}
			else if (endTime >= 0f)
			{
				float before = endTime;
				endTime += Time.deltaTime;
				if (before < END_RUNOUT && endTime >= END_RUNOUT)
				{
					GetRunner().EndRun();
				}
				if (before < END_RUNOUT + END_SUMMARY && endTime >= END_RUNOUT + END_SUMMARY)
				{
					ShowSummary(true);
				}
			}
		}

		public override void Exit()
		{
			Time.timeScale = 1f;
			SetListeners(false);
			foreach (string screen in RUN_SCREENS)
			{
				GetUIMgr().HideUI(screen);
			}
			world.SetActive(false);
			playerGO = null;
			base.Exit();
		}

		/// <summary>The active runner: the ground runner, or the vehicle on the sky plane.</summary>
		public override GameObject GetPlayerGO()
		{
			return playerGO;
		}

		private void SetListeners(bool add)
		{
			NotifyType[] types =
			{
				NotifyType.RunGenerateFinished, NotifyType.UITapToStart, NotifyType.RunPlayerDead, NotifyType.PlayerRevive,
				NotifyType.UIReviveExpired, NotifyType.PauseGame, NotifyType.UnpauseGame, NotifyType.UIPauseRetry,
				NotifyType.UIPauseQuit, NotifyType.UISummaryContinue, NotifyType.RunTutorialText, NotifyType.CurrentSectionChanged,
				NotifyType.VehicleEndReached, NotifyType.VehiclePlayerDead, NotifyType.RunTogglePlane,
			};
			NotifyCallback[] handlers =
			{
				OnGenerateFinished, OnTapToStart, OnPlayerDead, OnPlayerRevive,
				OnReviveExpired, OnPause, OnUnpause, OnRetry,
				OnQuit, OnQuit, OnTutorialText, OnSectionChanged,
				OnVehicleEndReached, OnVehiclePlayerDead, OnTogglePlane,
			};
			SetListeners(add, types, handlers);
		}

		/// <summary>
		/// The world is the child of GameMgr holding the ground runner; goBase is the holder of the
		/// section templates, found before anything is generated.
		/// </summary>
		private void FindWorld()
		{
			Transform root = GameMgr.Instance.transform;
			runnerGround = root.GetComponentsInChildren<RunnerGround>(true)[0];
			runnerSky = root.GetComponentsInChildren<RunnerSky>(true)[0];
			Transform t = runnerGround.transform;
			while (t.parent != root)
			{
				t = t.parent;
			}
			world = t.gameObject;
			generators = world.GetComponentsInChildren<GenerateSectionNew>(true);
			skyGenerator = System.Array.Find(generators, g => g.runnerPlane == RunnerPlane.Sky);
			goBase = world.GetComponentsInChildren<DataSection>(true)[0].transform.parent.gameObject;
			runnerStart = runnerGround.transform.position;
		}

		/// <summary>
		/// A run begins on the ground: the ground runner back at the start in Stop, the ground plane
		/// generated from the level's run data; UITapToStart shows once the sections ahead are there.
		/// </summary>
		private void BeginRun()
		{
			Time.timeScale = 1f;
			waitTap = true;
			tapped = false;
			running = false;
			reviving = false;
			retrying = false;
			endTime = -1f;
			if (runnerPlane == RunnerPlane.Sky)
			{
				ToGround();
			}
			playerGO = runnerGround.gameObject;

			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetInt("RunPlayerDistance", 0);
			udm.SetInt("CurrentCoins", 0);
			udm.SetInt("ReviveCountThisRun", 1);

			runnerGround.transform.position = runnerStart;
			runnerGround.rigidbody2D.velocity = Vector2.zero;
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunEnter, this);
			runnerGround.InitStartPos();

			runDataObject = GetRunDataObject(udm.GetInt("RunCurrentLevel", 0)) ?? GetRunDataObject(0);
			foreach (GenerateSectionNew gen in generators)
			{
				// The sky plane is generated when the vehicle takes over.
				if (gen != skyGenerator)
				{
					Generate(gen);
				}
			}
		}

		private void Generate(GenerateSectionNew gen)
		{
			gen.Init();
			gen.SetDataObject(runDataObject);
			gen.StartGenerate();
		}

		/// <summary>
		/// The vehicle hands back to the ground runner, put where the vehicle is, in Stop; the sky
		/// plane stops and its sections go.
		/// </summary>
		private void ToGround()
		{
			runnerPlane = RunnerPlane.Data;
			skyStarting = false;
			playerGO = runnerGround.gameObject;
			runnerGround.transform.position = new Vector3(runnerSky.transform.position.x, runnerStart.y, runnerStart.z);
			runnerGround.rigidbody2D.velocity = Vector2.zero;
			runnerSky.gameObject.SetActive(false);
			runnerGround.gameObject.SetActive(true);
			skyGenerator.Init();
			Util.DeleteAllChildren(skyGenerator.gameObject, string.Empty);
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunEnter, this);
			PostPlayerChanged(RunnerPlane.Data, runnerGround);
		}

		/// <summary>RunPlayerChanged {"runnerplane": (int) plane, "controller"}.</summary>
		private void PostPlayerChanged(RunnerPlane plane, RunnerController controller)
		{
			Hashtable data = new Hashtable();
			data.Add("runnerplane", (int)plane);
			data.Add("controller", controller);
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunPlayerChanged, this, data);
		}

		private RunnerController GetRunner()
		{
			return playerGO.GetComponent<RunnerController>();
		}

		private void StartRunner()
		{
			Hashtable data = new Hashtable();
			data.Add("controller", GetRunner());
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunPlayerStartRun, this, data);
		}

		private void ShowSummary(bool win)
		{
			Hashtable param = new Hashtable();
			param.Add("iswin", win);
			param.Add("isendlessmode", IsEndless());
			param.Add("gamestate", "run");
			GetUIMgr().ShowUI("UIStageSummary", param);
		}

		private void OnGenerateFinished(Notify n)
		{
			if (waitTap && !tapped)
			{
				GetUIMgr().ShowUI("UITapToStart");
			}
		}

		private void OnTapToStart(Notify n)
		{
			if (waitTap && !tapped)
			{
				tapped = true;
				GetUIMgr().HideUI("UITapToStart");
			}
		}

		/// <summary>The revive offer; the first time, with its tutorial (UIRevive's skip waits for it).</summary>
		private void OnPlayerDead(Notify n)
		{
			GetUIMgr().ShowUI("UIRevive");
			if (GameMgr.GetUDM().GetInt("RunReviveTutorialDone", 0) == 0)
			{
				GameMgr.Instance.GetTutorialMgr().StartTutorial("_DataRunReviveTutorial", true);
			}
		}

		private void OnPlayerRevive(Notify n)
		{
			reviving = true;
		}

		private void OnReviveExpired(Notify n)
		{
			GetUIMgr().HideUI("UIRevive");
			ShowSummary(false);
		}

		private void OnPause(Notify n)
		{
			Time.timeScale = 0f;
		}

		private void OnUnpause(Notify n)
		{
			Time.timeScale = 1f;
		}

		private void OnRetry(Notify n)
		{
			GetUIMgr().HideUI("UITapToStart");
			GetUIMgr().HideUI("UIRevive");
			retrying = true;
		}

		private void OnQuit(Notify n)
		{
			GetGameStateMgr().SetState("worldmap");
		}

		private void OnTutorialText(Notify n)
		{
			UINemesisHUD hud = GetUIMgr().GetUI("UINemesisHUD") as UINemesisHUD;
			if (hud != null && n.data["name"] is string)
			{
				hud.SetTutorialText((string)n.data["name"]);
			}
		}

		private void OnSectionChanged(Notify n)
		{
			UINemesisHUD hud = GetUIMgr().GetUI("UINemesisHUD") as UINemesisHUD;
			GameObject go = n.data["gameobject"] as GameObject;
			if (hud != null && go != null)
			{
				hud.SetCurrentSection(go.name);
			}
		}

		/// <summary>Endless when the target distance is -1 or RunIsEndlessMode is set.</summary>
		public bool IsEndless()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			return udm.GetInt("RunLevelTargetDistance", 0) == -1 || udm.GetBool("RunIsEndlessMode", false);
		}

		/// <summary>True once RunPlayerDistance reaches a positive target; never in endless.</summary>
		public bool DistanceReached()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			int target = udm.GetInt("RunLevelTargetDistance", 0);
			return !IsEndless() && target > 0 && udm.GetInt("RunPlayerDistance", 0) >= target;
		}

		/// <summary>
		/// GSRun's listener precedes the vehicle's (added when the vehicle is enabled), so a vehicle
		/// not yet dying here runs out of fuel rather than crashing.
		/// </summary>
		private void OnVehicleEndReached(Notify n)
		{
			vehicleExpired = !runnerSky.IsDying() && !runnerSky.IsDead();
		}

		/// <summary>
		/// The vehicle section is over: an endless run goes on on the ground, with the vehicle's
		/// coins and distance; a run to a kaiju shows the vehicle summary, won by fuel, lost by a crash.
		/// </summary>
		private void OnVehiclePlayerDead(Notify n)
		{
			if (IsEndless())
			{
				SetRunnerPlane(RunnerPlane.Data);
				return;
			}
			Hashtable param = new Hashtable();
			param.Add("iswin", vehicleExpired);
			GetUIMgr().ShowUI("UIVehicleSummary", param);
		}

		/// <summary>The HUD's debug button: the other plane, once the run has started.</summary>
		private void OnTogglePlane(Notify n)
		{
			if (running)
			{
				SetRunnerPlane(runnerPlane == RunnerPlane.Sky ? RunnerPlane.Data : RunnerPlane.Sky);
			}
		}

		/// <summary>The runners report these counts; nothing reads them, so they are not kept.</summary>
		public void AddCoinsFromSky(int coins)
		{
		}

		public void IncrementJump()
		{
		}

		public void IncrementDoubleJump()
		{
		}

		/// <summary>
		/// Sky: the ground runner hands over to the vehicle at its position, the sky plane is
		/// generated, and on the next frame RunPlayerChanged is posted and the vehicle starts.
		/// Data: back to the ground runner, which runs on at once.
		/// </summary>
		public void SetRunnerPlane(RunnerPlane plane)
		{
			if (plane == runnerPlane)
			{
				return;
			}
			if (plane == RunnerPlane.Data)
			{
				ToGround();
				StartRunner();
				return;
			}
			runnerPlane = plane;
			vehicleExpired = false;
			runnerSky.transform.position = runnerGround.transform.position;
			runnerSky.CopySpeedTargetsAndPositionsFrom(runnerGround);
			runnerGround.gameObject.SetActive(false);
			runnerSky.gameObject.SetActive(true);
			playerGO = runnerSky.gameObject;
			Generate(skyGenerator);
			skyStarting = true;
		}
	}
}
