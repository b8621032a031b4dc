using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The start of the game, on the boot object. Awake creates the managers, so they exist before
	/// any other script is enabled; Start enters "loading"; Update drives the game states and the
	/// screens' transitions; LateUpdate saves the user data.
	/// </summary>
	public class GameMgr : MonoBehaviour
	{
		private static GameMgr instance;
		private static UserDataMgr udm;

		private NotifyMgr notifyMgr;
		private UIMgr uiMgr;
		private GameStateMgr gameStateMgr;
		private AudioMgr audioMgr;
		private TutorialMgr tutorialMgr;
		private AchievementMgr achievementMgr;
		private InventoryMgr inventoryMgr;
		private DailyReward dailyReward;
		private DataConstants dataConstants;
		private DataLevelRewards dataLevelRewards;

		public static GameMgr Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// The user data; it stays loaded after the GameMgr is gone.
		/// </summary>
		public static UserDataMgr GetUDM()
		{
			return udm;
		}

		void Awake()
		{
			instance = this;
			udm = new UserDataMgr();
			dataConstants = Resources.Load<DataConstants>("DataConstants");
			dataLevelRewards = Resources.Load<DataLevelRewards>("LevelRewards");
			notifyMgr = new NotifyMgr();
			uiMgr = new UIMgr();

			gameStateMgr = new GameStateMgr();
			gameStateMgr.Add("loading", new GSLoading());
			gameStateMgr.Add("worldmap", new GSWorldMap());
			gameStateMgr.Add("prerun", new GSPreRun());
			gameStateMgr.Add("run", new GSRun());
			gameStateMgr.Add("prerobot", new GSPreRobot());
			gameStateMgr.Add("robot", new GSRobot());

			audioMgr = new AudioMgr();
			audioMgr.Init();
			tutorialMgr = new TutorialMgr();
			achievementMgr = new AchievementMgr();
			inventoryMgr = new InventoryMgr();
			dailyReward = new DailyReward();

			try
			{
				dataLevelRewards.UpdateSwrveDataLevelRewards();
			}
			catch (System.Exception ex)
			{
				Debug.LogError("Something went wrong trying to get level rewards from Swrve :" + ex.ToString());
			}
		}

		void Start()
		{
			gameStateMgr.SetState("loading");
		}

		void Update()
		{
			gameStateMgr.Update();
			uiMgr.Update(Time.unscaledDeltaTime);
		}

		void LateUpdate()
		{
			udm.Save();
		}

		public GameObject GetPlayerGO()
		{
			GameState state = gameStateMgr.GetCurrentState();
			return state != null ? state.GetPlayerGO() : null;
		}

		public NotifyMgr GetNotifyMgr()
		{
			return notifyMgr;
		}

		public UIMgr GetUIMgr()
		{
			return uiMgr;
		}

		public GameStateMgr GetGameStateMgr()
		{
			return gameStateMgr;
		}

		public AudioMgr GetAudioMgr()
		{
			return audioMgr;
		}

		public TutorialMgr GetTutorialMgr()
		{
			return tutorialMgr;
		}

		public AchievementMgr GetAchievementMgr()
		{
			return achievementMgr;
		}

		public InventoryMgr GetInventoryMgr()
		{
			return inventoryMgr;
		}

		public DailyReward GetDailyReward()
		{
			return dailyReward;
		}

		public DataConstants GetDataConstants()
		{
			return dataConstants;
		}

		public DataLevelRewards GetDataLevelRewards()
		{
			return dataLevelRewards;
		}

		public ScreenshotTaker GetScreenshotTaker()
		{
			return GetComponent<ScreenshotTaker>();
		}
	}
}
