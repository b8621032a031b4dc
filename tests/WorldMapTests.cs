/*
 * Covers loading, the world map's buttons, tutorials and prompts after Boot builds the scene on
 * saved fields. Most tests click through host commands and step frames; ClickState instead runs a
 * button's onClick delegates itself and reads the game state before any frame runs, so it catches
 * a state change the click makes at once. Assertions read the state name, the focused screen, user
 * data, the host's show text and the URL the app last opened. Map looks up the world map component
 * by path on each access.
 */
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Loading and the world map's jobs, through the boot scene the host builds and its commands.</summary>
	public class WorldMapTests : TestScene
	{
		static UIWorldMap Map => GameObject.Find("UI Root/UIWorldMap").GetComponent<UIWorldMap>();

		/// <summary>A click as the host delivers it, answered by the game state right after (before any frame runs).</summary>
		static string ClickState(string path)
		{
			// The button must be enabled and active in the hierarchy, as a real click would need,
			// or the test fails before anything runs.
			UIButton b = Commands.FindPath(path).GetComponent<UIButton>();
			Assert.True(b.isEnabled && b.gameObject.activeInHierarchy);
			// Handlers can ask UIButton.current which button fired; it is cleared afterwards so no
			// later code sees a stale button.
			UIButton.current = b;
			EventDelegate.Execute(b.onClick);
			UIButton.current = null;
			return State();
		}

		[Fact]
		public void LoadingFillsTheRunDataAndFightsThenShowsTheMap()
		{
			Boot();
			Assert.Equal("worldmap", State());
			Assert.Equal("UIWorldMap", Focus());
			// Loading fills exactly one run data object, named Run00, and the three fights in map
			// order.
			Assert.Equal(1, GSRun.GetRunDataCount());
			Assert.Equal("Run00", GSRun.GetRunDataObject(0).name);
			Assert.Null(GSRun.GetRunDataObject(1));
			Assert.Equal(new[] { "Crabzilla", "Sandworm", "Frostbite" }, GSRobot.GetFights().Select(f => f.kaijuName));
			Assert.Contains("show UIWorldMap:", Show());
			// The new-kaiju warning ran on the show.
			Assert.Equal(0, Udm.GetInt("NewLockedKaijuAvailable", 1));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CityButtonsArePlacedAndLabelledFromTheFightsAndPlayerLevel()
		{
			Boot(",\"TutorialEndlessDone\":1,\"CurrentFightLevel\":1,\"PlayerLevel\":2");
			string shown = Show();
			// Crabzilla (level 1, beaten) replays, Sandworm fights, Frostbite stays hidden; the cleared Beach gets its run button.
			Assert.Contains("FightLabel=\"Replay\" FightLabel=\"FIGHT\" FightLabel=\"Replay\"", shown);
			// A clone path with no index is the first clone, [1] the second; the run button
			// appears only for the cleared first city.
			Assert.Contains("KaijuButton(Clone)/Unlocked KaijuButton(Clone)[1]/Unlocked RunButton(Clone)/Unlocked", shown);
			Assert.DoesNotContain("KaijuButton(Clone)[2]", shown);
			Vector3 beach = Commands.FindPath("UI Root/UIWorldMap/KaijuButton(Clone)").transform.position;
			Vector3 dunes = Commands.FindPath("UI Root/UIWorldMap/KaijuButton(Clone)[1]").transform.position;
			Assert.True(beach.x < dunes.x);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AnOpenKaijuButtonSetsTheRunAndItsFightStartsThePreRun()
		{
			Boot(",\"Inventory.com.altitude.lorvinex.rundistancemod\":1");
			Click("UI Root/UIWorldMap/KaijuButton(Clone)/Unlocked");
			// The click writes the run and robot levels and a target distance of 300 before any
			// frame runs.
			Assert.Contains("prefs RobotCurrentLevel=0\nprefs RunCurrentLevel=0\nprefs RunLevelTargetDistance=300",
				Commands.Run("prefs RobotCurrentLevel RunCurrentLevel RunLevelTargetDistance"));
			Commands.Run("frames 10");
			Assert.Equal("UIKaijuSelect", Focus());
			Assert.Contains("Label=\"Crabzilla FIGHT\"", Show());
			// The fight button moves the state to prerun within the click itself.
			Assert.Equal("prerun", ClickState("UI Root/UIKaijuSelect/OnFightBtn"));
			Assert.Equal("Crabzilla", Udm.GetCurrKaijuTarget());
		}

		[Fact]
		public void AKaijuButtonOfNoOpenCityShowsTheSelectLocked()
		{
			Boot();
			// OnKaijuBtn is called directly, with UIButton.current set to the Unlocked child of
			// Map.kaijuButton, because that handler is given the button rather than a click path.
			UIButton.current = Map.kaijuButton.transform.FindChild("Unlocked").GetComponent<UIButton>();
			Map.OnKaijuBtn();
			UIButton.current = null;
			Commands.Run("frames 10");
			Assert.Equal("UIKaijuSelect", Focus());
			Assert.Contains("Label=\"LOCKED\"", Show());
			// The LOCKED select's fight button leaves the state on worldmap.
			Assert.Equal("worldmap", ClickState("UI Root/UIKaijuSelect/OnFightBtn"));
		}

		[Fact]
		public void TheEndlessButtonOfAClearedCityStartsAnEndlessPreRun()
		{
			Boot(",\"TutorialEndlessDone\":1,\"CurrentFightLevel\":1");
			Assert.Equal("prerun", ClickState("UI Root/UIWorldMap/RunButton(Clone)/Unlocked"));
			// The default of 9 shows level 0 was written; the endless target distance is -1,
			// against the 300 that a kaiju's run sets.
			Assert.Equal(0, Udm.GetInt("RunCurrentLevel", 9));
			Assert.Equal(-1, Udm.GetInt("RunLevelTargetDistance"));
		}

		[Fact]
		public void TheRunLevelPanelShowsTheRunAndCloses()
		{
			Boot(",\"TutorialEndlessDone\":1,\"CurrentFightLevel\":1,\"HighScoreCoins\":120,\"HighScoreDistance\":640");
			Click("UI Root/UIWorldMap/RunButton(Clone)/LevelButton");
			string shown = Show();
			Assert.Contains("RunLevelLabel=\"Downtown Dash\" RunLevelDesc=\"Run through the city to the kaiju\" HighScoreCoins=\"120(c)\" HighScoreDistance=\"640m\"", shown);
			Assert.Contains("LevelGroup/LevelUnlocked/OnLevelRunBtn", shown);
			// While the level panel is open the store button shows as off, and closing it restores
			// that button in the show text.
			Assert.Contains("OnStoreBtn(off)", shown);
			Click("UI Root/UIWorldMap/LevelGroup/OnLevelXBtn");
			Assert.False(Map.levelGroup.activeSelf);
			Assert.Contains("OnStoreBtn OnComicsBtn", Show());

			// Raising the run's required level to 5 makes the same panel show its locked label and
			// hide the unlocked group.
			GSRun.GetRunDataObject(0).GetComponent<DataProcHolder>().playerLevel = 5;
			Click("UI Root/UIWorldMap/RunButton(Clone)/LevelButton");
			Assert.Contains("LockedRunLevelLabel=\"LEVEL 5\"", Show());
			Assert.False(Map.levelUnlockedGroup.activeSelf);
		}

		[Fact]
		public void TheRunLevelPanelsRunButtonStartsThePreRun()
		{
			Boot(",\"TutorialEndlessDone\":1,\"CurrentFightLevel\":1");
			Click("UI Root/UIWorldMap/RunButton(Clone)/LevelButton");
			Assert.Equal("prerun", ClickState("UI Root/UIWorldMap/LevelGroup/LevelUnlocked/OnLevelRunBtn"));
			Assert.Equal(0, Udm.GetInt("CurrentEpisode", 9));
		}

		[Fact]
		public void TheMapsButtonsOpenTheirScreens()
		{
			Boot();
			string[,] pairs =
			{
				{ "OnStoreBtn", "UIStoreCharacter" }, { "OnComicsBtn", "UIHQComics" }, { "OnSettingsBtn", "UISettings" },
				{ "OnHQBtn", "UIHQ" }, { "OnPlayerLevelBtn", "UIChecklist" }, { "OnPrizesBtn", "UIPrizeList" },
				{ "OnWinnersBtn", "UIWinnersList" }, { "OnExitBtn", "UIQuitPrompt" },
			};
			// Each screen is opened from the map, then hidden, and the map must get focus back
			// before the next pair.
			for (int i = 0; i < pairs.GetLength(0); i++)
			{
				Click("UI Root/UIWorldMap/" + pairs[i, 0]);
				Commands.Run("frames 10");
				Assert.Equal(pairs[i, 1], Focus());
				GameMgr.Instance.GetUIMgr().HideUI(pairs[i, 1]);
				Commands.Run("frames 10");
				Assert.Equal("UIWorldMap", Focus());
			}
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void FeedbackOpensTheFormAndIsRecorded()
		{
			Boot();
			Click("UI Root/UIWorldMap/OnFeedbackBtn");
			// The feedback button opens the map's own feedbackURL and records RateFeedback.
			Assert.Equal(Map.feedbackURL, Application.lastOpenedURL);
			Assert.Equal(1, Udm.GetInt("RateFeedback"));
		}

		[Fact]
		public void TheMapTutorialShowsItsStepsWithTheOverlayFocus()
		{
			// Building without Boot writes no saved data, so the first-time map tutorial takes
			// focus.
			Scene.Build();
			Run("frames 30");
			Assert.Equal("UITutorial", Focus());
			Assert.Contains("show UITutorial: Label1=\"Kaiju are attacking the world's cities!\"", Show());
			Click("UI Root/UITutorial/MapTutorial/OnCancel");
			Commands.Run("frames 10");
			// The second step raises the goals button above the overlay.
			Assert.True(Commands.FindPath("UI Root/UITutorial/Background").activeSelf);
			Assert.NotNull(Commands.FindPath("UI Root/UITutorial/OnPlayerLevelBtn"));
			Assert.Equal(50, Commands.FindPath("UI Root/UITutorial/OnPlayerLevelBtn").GetComponent<UIWidget>().depth);
			Click("UI Root/UITutorial/MapTutorial/OnCancel");
			Commands.Run("frames 10");
			// TutorialMapDone is written only after the second step is dismissed.
			Assert.Equal(1, Udm.GetInt("TutorialMapDone"));
			Assert.NotNull(Commands.FindPath("UI Root/UIWorldMap/OnPlayerLevelBtn"));
			// Buttons built while the tutorial had focus work again.
			Click("UI Root/UIWorldMap/KaijuButton(Clone)/Unlocked");
		}

		[Fact]
		public void TheStoreTutorialStartsAtItsLevelOnce()
		{
			// Reaching player level 3 brings up the store tutorial, whose done flag is already set
			// while it shows, so it will not start again.
			Boot(",\"PlayerLevel\":3");
			Assert.Equal("UITutorial", Focus());
			Assert.True(Commands.FindPath("UI Root/UITutorial/StoreTutorial").activeSelf);
			Assert.NotNull(Commands.FindPath("UI Root/UITutorial/OnStoreBtn"));
			Assert.True(Udm.GetBool("TutorialStoreDone", false));
			Click("UI Root/UITutorial/StoreTutorial/OnCancel");
			Commands.Run("frames 10");
			Assert.Equal("UIWorldMap", Focus());
		}

		[Fact]
		public void TheEndlessTutorialStartsWhenACityIsCleared()
		{
			// A cleared first fight without TutorialEndlessDone brings up the endless tutorial
			// instead of the map.
			Boot(",\"CurrentFightLevel\":1");
			Assert.Equal("UITutorial", Focus());
			Assert.Contains("Label1=\"You saved this city!\"", Show());
			Click("UI Root/UITutorial/EndlessTutorial/OnCancel");
			Commands.Run("frames 10");
			Assert.Equal(1, Udm.GetInt("TutorialEndlessDone"));
		}

		[Fact]
		public void TheRatingPromptShowsAndRatingOpensTheStore()
		{
			// Five runs played, with the endless tutorial done, bring up the first rating prompt
			// on boot.
			Boot(",\"TutorialEndlessDone\":1,\"PlayCountRun\":5");
			Assert.Equal("UIRatingPrompt1", Focus());
			Click("UI Root/UIRatingPrompt1/OnLoveBtn");
			Commands.Run("frames 10");
			Assert.Equal("UIRatingPrompt2", Focus());
			Click("UI Root/UIRatingPrompt2/OnRateBtn");
			Assert.Equal("market://details?id=com.altitude.lorvinex", Application.lastOpenedURL);
			Assert.Equal(1, Udm.GetInt("RateRated"));
			Commands.Run("frames 10");
			Assert.Equal("UIWorldMap", Focus());
			Assert.False(UserDataMgr.RateCanShow());
		}

		[Fact]
		public void RatingFeedbackIsRecordedAndDismissesThePrompt()
		{
			Boot(",\"TutorialEndlessDone\":1,\"PlayCountRun\":5");
			Click("UI Root/UIRatingPrompt1/OnFeedbackBtn");
			Assert.Equal("http://feedback.example/form", Application.lastOpenedURL);
			Assert.Equal(1, Udm.GetInt("RateFeedback"));
			Commands.Run("frames 10");
			// DismissRatingPrompt: the map checks for a new kaiju warning.
			Assert.Equal(0, Udm.GetInt("NewLockedKaijuAvailable", 1));
			Assert.Equal("UIWorldMap", Focus());
		}

		[Fact]
		public void QuitPromptsYesQuitsTheHost()
		{
			Boot();
			Click("UI Root/UIWorldMap/OnExitBtn");
			Commands.Run("frames 10");
			Click("UI Root/UIQuitPrompt/OnYesBtn");
			Assert.True(Application.quitRequested);
		}

		[Fact]
		public void TheSettingsResetClearsTheDataAndTheMapReturnsThroughLoadingWhenItRegainsFocus()
		{
			Boot(",\"TotalCoins\":500");
			Click("UI Root/UIWorldMap/OnSettingsBtn");
			Shown("UISettings");
			Click("UI Root/UISettings/OnResetBtn");
			Assert.False(Udm.HasKey("TotalCoins"));
			// Emptying the run data means the later count of one can only come from a fresh load
			// when the map regains focus.
			GSRun.runData = new GameObject[0];
			Click("UI Root/UISettings/OnCancel");
			Commands.Run("frames 30");
			Assert.Equal(1, GSRun.GetRunDataCount());
			Assert.Equal("worldmap", State());
			Assert.Contains("TotalCoins=\"0(c)\"", Show());
			// With the saved data cleared, the map tutorial takes the focus again, as on a first
			// start.
			Assert.Equal("UITutorial", Focus());
		}

		[Fact]
		public void TheMapShowsThePlayerWhoSkippedTheGateTheSubscriptionGateOnceRegistered()
		{
			// The gate-hit flag together with a saved UserMIN puts the subscription gate in focus
			// on boot.
			Boot(",\"LanteviaRegGateHit\":1,\"UserMIN\":\"9171234567\"");
			Assert.Equal("UIGateSubscription_Lantevia", Focus());
		}
	}
}
