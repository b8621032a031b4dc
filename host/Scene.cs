// The boot scene, built in code as the engine would load it: the UI root with its screens, the data the
// states look up, the objects found by name, and the GameMgr object (activated last, so its Awake finds
// the rest). Each root is built inactive, filled, then activated. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using LORVINEX;
using UnityEngine;

namespace LorvinexHost
{
	public static partial class Scene
	{
		/// <summary>Every screen the code shows, by object name (= the name UIMgr is asked for), and UIStoreChar_old, which only `call "UI Root" ShowUI UIStoreChar_old` shows.</summary>
		public static readonly string[] ScreenNames =
		{
			"UIWorldMap", "UIMainMenu", "UIKaijuAlert", "UIKaijuSelect", "UISettings", "UIHQ", "UIHQComics",
			"UIChecklist", "UIPrizeList", "UIWinnersList", "UIQuitPrompt", "UIRatingPrompt1", "UIRatingPrompt2",
			"UIStoreCharacter", "UIStoreCoins", "UIStoreBlocker", "UIStoreChar_old", "UIDailyReward", "UISubscriptionFailed",
			"UIGateSubscription_Lantevia", "UIGateRegistration_Lantevia", "UINemesisHUD", "UITapToStart",
			"UIPause", "UIRevive", "UIStageSummary", "UIPlayerDeathSummary", "UIVehicleSummary", "UIReward",
			"UITutorial", "UITooltip", "UIRobotHUD", "UIChargeAttack",
		};

		/// <summary>Public parameterless methods that are engine or screen life-cycle calls, not button handlers.</summary>
		static readonly HashSet<string> NotHandlers = new HashSet<string>
		{
			"Start", "Update", "LateUpdate", "FixedUpdate", "Awake", "OnEnable", "OnDisable", "OnDestroy",
			"Hide", "OnFinishedShow", "OnFinishedHide", "OnTabChanged", "OnCoinsStore", "OnAltitudeBar", "OnTabBtn", "TweenGemsComplete",
		};

		const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<string, GameObject> screens = new Dictionary<string, GameObject>();
		static Camera heroSpriteCamera;

		/// <summary>Builds the boot scene and registers the run scene's builder.</summary>
		public static void Build()
		{
			screens.Clear();
			Engine.RegisterScene(RunSceneName, BuildRunWorld);

			GameObject gameMgr = Obj("GameMgr", null, false);

			Add<AudioSource>(Obj("BGMusicSource")).loop = true;
			Add<AudioSource>(Obj("StingSource"));
			heroSpriteCamera = Add<Camera>(Obj("HeroSpriteCamera", null, false));
			heroSpriteCamera.enabled = false;

			GameObject uiRoot = BuildUI();
			MiscScreens(gameMgr);
			BuildWorldData();

			BuildRobotWorld(gameMgr);

			// The components that live beside GameMgr; GameMgr goes last so every Instance is set
			// before its Awake.
			Add<SwrveComponent>(gameMgr);
			AltitudePlatformMgr apm = Add<AltitudePlatformMgr>(gameMgr);
			apm.altitudeConsole = Find(uiRoot, "UIConsoleWindow").GetComponent<UIConsoleWindow>();
			apm.gemRewardWindow = Find(uiRoot, "UIGemReward").GetComponent<UIGemReward>();
			apm.worldMapWindow = screens["UIWorldMap"].GetComponent<UIWorldMap>();
			GameObject gate = screens["UIGateRegistration_Lantevia"];
			apm.userPhoneNumberPrefix = Find(gate, "PhonePrefix").GetComponent<UILabel>();
			apm.userPhoneNumber = Find(gate, "PhoneNumber").GetComponent<UILabel>();
			apm.connectErrorMessage = Find(gate, "ConnectError").GetComponent<UILabel>();
			Add<GameConfig>(gameMgr);
			Add<ScreenshotTaker>(gameMgr);
			Add<GATrackedObject>(gameMgr).googleAnalytics = Add<GoogleAnalyticsV3>(gameMgr);
			Add<PreRunLoader>(gameMgr);
			Add<GameMgr>(gameMgr);
			gameMgr.SetActive(true);
		}

		// ---- helpers ----

		/// <summary>A new object under parent (or a root), optionally inactive.</summary>
		public static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0f, float y = 0f)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.parent = parent.transform;
				go.layer = parent.layer;
			}
			go.transform.localPosition = new Vector3(x, y, 0f);
			if (!active)
			{
				go.SetActive(false);
			}
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		/// <summary>Sets a serialized field the inspector would set, whatever its access.</summary>
		public static void Set(object target, string field, object value)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, AnyField);
				if (f != null)
				{
					f.SetValue(target, value);
					return;
				}
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		/// <summary>A descendant by name, inactive ones included.</summary>
		public static GameObject Find(GameObject root, string name)
		{
			if (root.name == name)
			{
				return root;
			}
			foreach (Transform t in root.transform)
			{
				GameObject found = Find(t.gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public static UILabel Label(GameObject parent, string name, string text = "")
		{
			UILabel l = Add<UILabel>(Obj(name, parent));
			l.text = text;
			return l;
		}

		public static UISprite Sprite(GameObject parent, string name, string spriteName = "", bool active = true)
		{
			UISprite s = Add<UISprite>(Obj(name, parent, active));
			s.spriteName = spriteName;
			return s;
		}

		public static UIWidget Widget(GameObject parent, string name, bool active = true)
		{
			return Add<UIWidget>(Obj(name, parent, active));
		}

		/// <summary>A button bound to target's handler, the way the scene binds NGUI buttons.</summary>
		public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string handler)
		{
			GameObject go = Obj(name, parent);
			Add<UISprite>(go);
			UIButton b = Add<UIButton>(go);
			if (target != null && handler != null)
			{
				b.onClick.Add(new EventDelegate(target, handler));
			}
			return b;
		}

		/// <summary>A button named after the handler it calls.</summary>
		public static UIButton Handler(GameObject parent, MonoBehaviour target, string handler)
		{
			return Button(parent, handler, target, handler);
		}

		/// <summary>
		/// One button per public parameterless handler the screen's class declares (below UIBase),
		/// each named after its handler, plus OnCancel when asked.
		/// </summary>
		static void HandlerButtons(UIBase ui, GameObject parent, bool cancel)
		{
			foreach (MethodInfo m in ui.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (m.DeclaringType == typeof(UIBase) || !typeof(UIBase).IsAssignableFrom(m.DeclaringType) ||
					m.IsSpecialName || m.ReturnType != typeof(void) || m.GetParameters().Length != 0 ||
					NotHandlers.Contains(m.Name) || Find(parent, m.Name) != null)
				{
					continue;
				}
				Handler(parent, ui, m.Name);
			}
			if (ui.GetType().GetMethod("OnCoinsStore").DeclaringType != typeof(UIBase))
			{
				Handler(parent, ui, "OnCoinsStore");
			}
			if (cancel)
			{
				Handler(parent, ui, "OnCancel");
			}
		}

		static Type ScreenType(string name)
		{
			if (name == "UIStoreCharacter")
			{
				return typeof(UIStoreChar);
			}
			Type t = typeof(UIBase).Assembly.GetType("LORVINEX." + name);
			return t != null && !t.IsAbstract && typeof(UIBase).IsAssignableFrom(t) ? t : typeof(UIBase);
		}

		// ---- the UI root ----

		static GameObject BuildUI()
		{
			GameObject root = Obj("UI Root", null, false);
			root.layer = LayerMask.NameToLayer("UI");
			Add<ShowScreen>(root);
			GameObject cam = Obj("Camera", root);
			Add<Camera>(cam).orthographicSize = 1f;
			Add<UICamera>(cam);

			foreach (string name in ScreenNames)
			{
				GameObject go = Obj(name, root, false);
				screens[name] = go;
				UIBase ui = (UIBase)go.AddComponent(ScreenType(name));
				switch (ui)
				{
					case UIWorldMap wm: WorldMap(wm); break;
					case UINemesisHUD hud: Hud(hud); break;
					case UIRevive rv: Revive(rv); break;
					case UIStageSummary ss: StageSummary(ss); break;
					case UIWinLose wl: WinLoseGroups(wl); HandlerButtons(wl, go, false); break;
					case UIPause p: HandlerButtons(p, go, false); p.btnWorldMap = Find(go, "OnQuit").GetComponent<UIButton>(); break;
					case UITutorial t: Tutorial(t); break;
					case UIReward r: r.lblRewardName = Label(go, "RewardName"); r.spriteReward = Sprite(go, "RewardSprite"); HandlerButtons(r, go, true); break;
					case UITooltip tt: tt.label = Label(go, "Label"); break;
					case UIStoreChar sc: StoreChar(sc); break;
					case UIStoreCoins co: StoreCoins(co); break;
					case UIStoreChar_old old: StoreCharOld(old); break;
					case UITapToStart ts: Label(go, "Label", "TAP TO START"); break;
					case UIKaijuSelect ks: ks.label = Label(go, "Label"); HandlerButtons(ks, go, true); break;
					case UIBase _ when name == "UIRobotHUD" || name == "UIChargeAttack": RobotScreen(go); break;
					default: HandlerButtons(ui, go, true); break;
				}
			}

			Checklist(screens["UIChecklist"]);
			GameObject gate = screens["UIGateRegistration_Lantevia"];
			Label(gate, "PhonePrefix", "+63");
			Label(gate, "PhoneNumber");
			Label(gate, "ConnectError");

			// The platform's console and gem pop-up: shown by AltitudePlatformMgr, closed by their button.
			UIConsoleWindow console = Add<UIConsoleWindow>(Obj("UIConsoleWindow", root, false));
			console.label = Label(console.gameObject, "Lines");
			Handler(console.gameObject, console, "OnCancel");
			UIGemReward gems = Add<UIGemReward>(Obj("UIGemReward", root, false));
			gems.label = Label(gems.gameObject, "Gems");
			Handler(gems.gameObject, gems, "OnCancel");

			root.SetActive(true);
			return root;
		}

		static void WorldMap(UIWorldMap wm)
		{
			GameObject go = wm.gameObject;
			wm.newsGroup = Obj("NewsGroup", go);

			string[] general =
			{
				"OnStoreBtn", "OnComicsBtn", "OnSettingsBtn", "OnHQBtn", "OnPlayerLevelBtn", "OnPrizesBtn",
				"OnWinnersBtn", "OnExitBtn", "OnFeedbackBtn", "OnFBBtn", "OnMailBtn", "OnNotificationBtn", "OnAltitudeBar", "OnCoinsStore",
			};
			foreach (string h in general)
			{
				Handler(go, wm, h);
			}
			BtnStates(wm, "storeBtnStates", "OnStoreBtn");
			BtnStates(wm, "comicsBtnStates", "OnComicsBtn");
			BtnStates(wm, "FBBtnStates", "OnFBBtn");
			BtnStates(wm, "inboxBtnStates", "OnMailBtn");
			BtnStates(wm, "HQBtnStates", "OnHQBtn");

			PrefsLabel(go, "PlayerLevel", "LVL ", "");
			PrefsLabel(go, "TotalCoins", "", "(c)");
			PrefsLabel(go, "TotalGems", "", "(g)");

			wm.globeGroup = Obj("GlobeGroup", go, false);
			Add<GlobeController>(Obj("Globe", wm.globeGroup));
			wm.globeWidgetParent = Obj("GlobeWidget", go);

			// City button templates, cloned per city by the screen; their buttons' parent is the clone.
			wm.kaijuButton = Obj("KaijuButton", go, false);
			CityPart(wm.kaijuButton, "Locked", "kaiju_locked", null, null, "LockedLabel");
			CityPart(wm.kaijuButton, "Unlocked", "kaiju_open", null, null, "FightLabel");

			wm.runButton = Obj("RunButton", go, false);
			CityPart(wm.runButton, "Locked", "run_locked", null, null, "LockedLabel");
			CityPart(wm.runButton, "Unlocked", "run_open", wm, "OnEndlessRunBtn", "FightLabel");
			Button(wm.runButton, "LevelButton", wm, "OnWorldRunBtn");

			GameObject level = Obj("LevelGroup", go, false);
			wm.levelGroup = level;
			wm.runLevelLabel = Label(level, "RunLevelLabel");
			wm.runLevelDesc = Label(level, "RunLevelDesc");
			wm.runLevelSprite = Sprite(level, "RunLevelSprite");
			wm.highScoreCoins = Label(level, "HighScoreCoins");
			wm.highScoreDistance = Label(level, "HighScoreDistance");
			Handler(level, wm, "OnLevelXBtn");
			wm.levelUnlockedGroup = Obj("LevelUnlocked", level);
			Handler(wm.levelUnlockedGroup, wm, "OnLevelRunBtn");
			Handler(wm.levelUnlockedGroup, wm, "OnLevelCharacterBtn");
			Handler(wm.levelUnlockedGroup, wm, "OnLevelVehicleBtn");
			wm.levelLockedGroup = Obj("LevelLocked", level, false);
			wm.lockedRunLevelLabel = Label(wm.levelLockedGroup, "LockedRunLevelLabel");
		}

		/// <summary>The idle and selected looks of a world map button (a private nested inspector class).</summary>
		static void BtnStates(UIWorldMap wm, string field, string button)
		{
			GameObject b = Find(wm.gameObject, button);
			FieldInfo f = typeof(UIWorldMap).GetField(field, AnyField);
			object states = Activator.CreateInstance(f.FieldType, true);
			Set(states, "idle", Obj("Idle", b));
			Set(states, "selected", Obj("Selected", b, false));
			f.SetValue(wm, states);
		}

		/// <summary>The Locked or Unlocked part of a city button: a sprite, a button, a label and the kaiju portrait.</summary>
		static void CityPart(GameObject city, string name, string sprite, MonoBehaviour target, string handler, string label)
		{
			UIButton b = Button(city, name, target, handler);
			b.GetComponent<UISprite>().spriteName = sprite;
			b.normalSprite = sprite;
			Add<TweenScale>(b.gameObject).style = UITweener.Style.PingPong;
			Label(b.gameObject, label);
			Sprite(b.gameObject, "KaijuPortrait");
		}

		static void PrefsLabel(GameObject parent, string key, string prefix, string postfix)
		{
			GameObject go = Obj(key, parent);
			Add<UILabel>(go);
			PrefsIntLabel p = Add<PrefsIntLabel>(go);
			p.prefName = key;
			p.prefix = prefix;
			p.postfix = postfix;
		}

		static void Hud(UINemesisHUD hud)
		{
			GameObject go = hud.gameObject;
			hud.playerName = Label(go, "PlayerName");
			hud.opponentName = Label(go, "OpponentName");
			hud.playerImage = Add<UITexture>(Obj("PlayerImage", go));
			hud.opponentImage = Add<UITexture>(Obj("OpponentImage", go));
			hud.labelCurrentSection = Label(go, "CurrentSection");
			hud.labelCurrentSection.gameObject.SetActive(false);
			hud.labelTutorialText = Label(go, "TutorialText");
			hud.labelTutorialText.gameObject.SetActive(false);
			PrefsLabel(go, "RunPlayerDistance", "", "m");
			PrefsLabel(go, "CurrentCoins", "", "(c)");

			// One icon per power-up, named after it.
			hud.powerUpParent = Widget(go, "PowerUps", false);
			foreach (string p in new[] { "Sword", "Shield", "Magnet", "VMLaser", "VMShield" })
			{
				Label(Sprite(hud.powerUpParent.gameObject, p, p.ToLower(), false).gameObject, "PowerUp", p.ToUpper());
			}
			TweenAlpha pulse = Add<TweenAlpha>(hud.powerUpParent.gameObject);
			pulse.enabled = false;
			hud.powerUpTween = pulse;
			hud.powerUpBar = Add<UISlider>(Obj("PowerUpBar", go, false));

			hud.notifGeneric = Popup(go, "NotifGeneric");
			hud.notifGoal = Popup(go, "NotifGoal");

			HandlerButtons(hud, go, false);
			hud.pauseButton = Find(go, "OnPause").GetComponent<UIButton>();

			hud.boostsGrid = Add<UIGrid>(Obj("BoostsGrid", go));
			hud.boostsItem = Widget(go, "BoostsItem", false);
			Sprite(hud.boostsItem.gameObject, "Sprite");

			GameObject timer = Obj("VehicleTimer", go, true, 0f, 0.8f);
			Add<UISlider>(timer);
			Add<UIVehicleTimer>(timer);
		}

		/// <summary>A pop-up widget with a label and its enter (group 10) and exit (group 11) tweens.</summary>
		static UIWidget Popup(GameObject parent, string name)
		{
			UIWidget w = Widget(parent, name, false);
			Label(w.gameObject, "Text");
			TweenScale enter = Add<TweenScale>(w.gameObject);
			enter.tweenGroup = 10;
			enter.duration = 0.25f;
			enter.enabled = false;
			TweenAlpha exit = Add<TweenAlpha>(w.gameObject);
			exit.tweenGroup = 11;
			exit.duration = 0.25f;
			exit.to = 0f;
			exit.enabled = false;
			return w;
		}

		static void Revive(UIRevive rv)
		{
			GameObject go = rv.gameObject;
			rv.costLabel = Label(go, "CostLabel");
			GameObject bar = Obj("ReviveProgressBar", go);
			Add<UISlider>(bar);
			Add<UIReviveProgress>(bar).countLabel = Label(bar, "Count");
			HandlerButtons(rv, go, false);
		}

		static void WinLoseGroups(UIWinLose wl)
		{
			Label(Obj("WinGroup", wl.gameObject, false), "WinLabel", "YOU WIN");
			Label(Obj("LoseGroup", wl.gameObject, false), "LoseLabel", "YOU LOSE");
		}

		static void StageSummary(UIStageSummary ss)
		{
			GameObject go = ss.gameObject;
			WinLoseGroups(ss);
			ss.lblExperience = Label(go, "Experience");
			ss.goXPBar = Obj("XPBar", go, false);
			Add<UISlider>(ss.goXPBar);
			Add<ExperienceBar>(ss.goXPBar);

			ss.loseBtnGroup = Obj("LoseButtons", go, false);
			Handler(ss.loseBtnGroup, ss, "OnRetry");
			Handler(ss.loseBtnGroup, ss, "OnMap");
			ss.winBtnGroup = Obj("WinButtons", go, false);
			Handler(ss.winBtnGroup, ss, "OnMap");

			ss.msgRunLose = Message(go, "MsgRunLose", "Run over");
			ss.msgEndless = Message(go, "MsgEndless", "Endless run over");
			ss.msgRobotLose = Message(go, "MsgRobotLose", "The kaiju won");
			ss.msgRobotWin = Message(go, "MsgRobotWin", "Kaiju defeated");
			ss.kaijuWinLabel = Label(ss.msgRobotWin, "KaijuName");

			ss.offlineCampaignGroup = Obj("OfflineCampaign", go, false);
			ss.onlineCampaignGroup = Obj("OnlineCampaign", go, false);
			ss.offlineEndlessGroup = Obj("OfflineEndless", go, false);
			Handler(ss.offlineEndlessGroup, ss, "OnGooglePlayConnect");
			ss.onlineEndlessGroup = Obj("OnlineEndless", go, false);
			Handler(ss.onlineEndlessGroup, ss, "OnGooglePlayLeaderboard");

			ss.screenshot = Add<UITexture>(Obj("Screenshot", go));
			ss.lblShareScreenshot = Obj("ShareScreenshot", go);
			ss.spriteSuccessSprite = Sprite(go, "ShareSuccess", "", false).gameObject;
			PrefsLabel(go, "CurrentCoins", "", "(c)");
		}

		static GameObject Message(GameObject parent, string name, string text)
		{
			GameObject go = Obj(name, parent, false);
			Label(go, "Text", text);
			return go;
		}

		/// <summary>
		/// One group per uiGroup the tutorials name (Resources/Tutorials.json), each with its two
		/// labels and a button that ends the step, and the dimming overlay.
		/// </summary>
		static void Tutorial(UITutorial t)
		{
			GameObject go = t.gameObject;
			Sprite(go, "Background", "", false);
			TutorialMgr.TutorialList list = Resources.Load<TutorialMgr.TutorialList>("Tutorials");
			if (list == null || list.tutorials == null)
			{
				return;
			}
			foreach (TutorialMgr.Tutorial tut in list.tutorials)
			{
				foreach (InfoTutorialStep step in tut.steps ?? new InfoTutorialStep[0])
				{
					if (string.IsNullOrEmpty(step.uiGroup) || Find(go, step.uiGroup) != null)
					{
						continue;
					}
					GameObject group = Obj(step.uiGroup, go, false);
					Label(group, "Label1");
					Label(group, "Label2");
					Handler(group, t, "OnCancel");
				}
			}
		}

		// ---- the data the states look up ----

		/// <summary>
		/// "WorldData": the run data sets (RunData), the fights the world map lists (Fights), the
		/// robot attack library (RobotAttacks) and the goals (Achievements). Active, so GameObject.Find
		/// finds it and the data components start.
		/// </summary>
		static void BuildWorldData()
		{
			GameObject root = Obj("WorldData", null, false);
			BuildRunData(Obj("RunData", root));
			BuildFights(Obj("Fights", root));
			BuildRobotAttacks(Obj("RobotAttacks", root));
			BuildAchievements(Obj("Achievements", root));
			root.SetActive(true);
		}

		/// <summary>
		/// The goals by level, each level's under its DataAchievementLevel: level 0's three tracked
		/// notifications and a run distance; level 1's double jumps and a count of runs played.
		/// </summary>
		static void BuildAchievements(GameObject root)
		{
			GameObject level0 = Level(root, 0);
			Goal(level0, "GoalJump10", "Jump 10 times", NotifyType.RunPlayerFirstJump, 10);
			Goal(level0, "GoalDoubleJump5", "Double jump 5 times", NotifyType.RunPlayerDoubleJump, 5);
			Goal(level0, "GoalRuns3", "Play 3 runs", NotifyType.RunPlayCountUpdate, 3);
			DataAchievementRunDistance far = Add<DataAchievementRunDistance>(Obj("GoalDistance300", level0));
			Set(far, "description", "Run 300m in one run");
			far.targetDistance = 300;

			GameObject level1 = Level(root, 1);
			Goal(level1, "GoalDoubleJump10", "Double jump 10 times", NotifyType.RunPlayerDoubleJump, 10);
			DataAchievementPrefs runs = Add<DataAchievementPrefs>(Obj("GoalRunCount3", level1));
			Set(runs, "description", "Reach {0} runs played");
			runs.prefsName = "PlayCountRun";
			runs.compare = DataAchievementPrefs.Compare.GreaterThanEqual;
			runs.targetValue = 3;
		}

		/// <summary>The holder of one level's goals; its Start runs before theirs.</summary>
		static GameObject Level(GameObject root, int level)
		{
			GameObject go = Obj("Level" + level, root);
			Add<DataAchievementLevel>(go).playerLevel = level;
			return go;
		}

		static void Goal(GameObject root, string name, string desc, NotifyType notify, int count)
		{
			DataAchievement da = Add<DataAchievement>(Obj(name, root));
			Set(da, "description", desc);
			da.conditions = new AchievementCondition[1];
			da.conditions[0].notify = notify;
			da.conditions[0].type = AchievementCondType.Track;
			da.conditions[0].count = count;
		}

		/// <summary>The goal rows UILeaderboard fills, on the checklist screen.</summary>
		static void Checklist(GameObject go)
		{
			for (int i = 0; i < 5; i++)
			{
				GameObject row = Obj("Goal" + i, go, false);
				UIGoalsCheckItem item = Add<UIGoalsCheckItem>(row);
				item.label = Label(row, "Label");
				item.check = Sprite(row, "Check", "check", false);
				Label(item.check.gameObject, "Check", "(done)");
			}
			Add<UILeaderboard>(go);
		}
	}
}
