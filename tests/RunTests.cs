/*
 * Ground-run tests that boot the host's scene, start a run from the world map with StartRun, then
 * drive it with keys, taps, clicks and frame counts. They check the runner's position, posted
 * notifications, saved Udm values and the Show() dump. Listen picks the notification types that
 * later appear in posted and in Count, so it is called before the steps whose posts a test counts.
 * Boot takes extra saved keys to skip tutorials or seed gems and coins, and EditRunScene swaps the
 * run scene's builder to change its sections before the scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The ground run's jobs, through the scene the host builds and its typed commands.</summary>
	public class RunTests : TestScene
	{
		/// <summary>
		/// Passing true includes inactive objects, so the runner is still found after the map hides
		/// it. Indexing [0] throws if there is none.
		/// </summary>
		static RunnerGround Runner => GameMgr.Instance.GetComponentsInChildren<RunnerGround>(true)[0];
		static UIBase Ui(string name) => GameMgr.Instance.GetUIMgr().GetUI(name);

		/// <summary>The level button of the world map, then a tap once the tap screen is up.</summary>
		static void StartRun(int target)
		{
			// The target distance is saved before the map button reads it; -1 makes the run
			// endless.
			Udm.SetInt("RunLevelTargetDistance", target);
			Run("call \"UI Root/UIWorldMap\" OnLevelRunBtn");
			Shown("UITapToStart");
			Run("tap");
			// One frame after the tap lets the run begin before IsRunStarted is checked.
			Run("frames 1");
			Assert.True(Runner.IsRunStarted());
		}

		[Fact]
		public void ARunStartsFromTheMapCountsMetersAndGeneratesAhead()
		{
			Boot();
			Listen(NotifyType.PreRunProgress, NotifyType.RunGroundOneMeter, NotifyType.RunPlayerStartRun);
			StartRun(500);
			// The last PreRunProgress post carries progress 1 under "progress" before the run
			// starts.
			Assert.Equal(1f, (float)posted.Last(n => n.type == NotifyType.PreRunProgress).data["progress"]);
			Assert.Equal("run", State());
			Assert.Equal(1, Count(NotifyType.RunPlayerStartRun));

			Run("frames 60");
			int meters = Udm.GetInt("RunPlayerDistance", 0);
			// Sixty frames at the start speed give 15 to 25 m. Each whole meter posts one
			// RunGroundOneMeter, and the distance equals the runner's whole x, so the run starts
			// at x = 0.
			Assert.InRange(meters, 15, 25);
			Assert.Equal(meters, Count(NotifyType.RunGroundOneMeter));
			Assert.Equal(meters, (int)Runner.transform.position.x);
			Assert.Contains("RunPlayerDistance=\"" + meters + "m\"", Show());

			Camera cam = Camera.main;
			// The view's right edge is the camera's x plus half its height (orthographicSize)
			// times the aspect ratio. Generated sections must already reach more than 30 m beyond
			// it.
			float right = cam.transform.position.x + cam.orthographicSize * UnityEngine.Screen.width / UnityEngine.Screen.height;
			float ahead = Commands.FindPath("GameMgr/RunWorld/GroundGenerator").GetComponentsInChildren<DataSection>()
				.Max(ds => ds.GetComponent<BoxCollider2D>().bounds.max.x);
			Assert.True(ahead > right + 30f);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AJumpAndADoubleJumpLandBackToRunningAndAThirdPressDoesNothing()
		{
			Boot();
			StartRun(500);
			Listen(NotifyType.RunPlayerFirstJump, NotifyType.RunPlayerDoubleJump);
			// Two presses a few frames apart give a first jump and a double jump. The third press,
			// still in the air, posts nothing.
			Run("key Space");
			Run("frames 3");
			Run("key Space");
			Run("frames 2");
			Run("key Space");
			Assert.Equal(new[] { NotifyType.RunPlayerFirstJump, NotifyType.RunPlayerDoubleJump }, posted.Select(n => n.type));

			Until(() => Runner.IsGrounded(), 60);
			// Held down, the key is pressed once: one more jump, not one a frame.
			Input.SetKey(KeyCode.Space, true);
			Run("frames 5");
			Input.SetKey(KeyCode.Space, false);
			Assert.Equal(2, Count(NotifyType.RunPlayerFirstJump));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ThePowerUpCheatShowsOnTheHudDrainsAndEnds()
		{
			Boot();
			StartRun(500);
			Listen(NotifyType.PowerUpExpired);
			Run("key P");
			// The P cheat gives the sword with a full bar. About half the bar is left after 150
			// frames, and 160 frames later the power-up has ended, the bar is hidden and one
			// PowerUpExpired has posted.
			Assert.Contains("PowerUp=\"SWORD\" PowerUpBar=1.00", Show());

			Run("frames 150");
			UISlider bar = Commands.FindPath("UI Root/UINemesisHUD/PowerUpBar").GetComponent<UISlider>();
			Assert.InRange(bar.value, 0.45f, 0.55f);
			Run("frames 160");
			Assert.DoesNotContain("SWORD", Show());
			Assert.False(bar.gameObject.activeSelf);
			Assert.Equal(1, Count(NotifyType.PowerUpExpired));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void APitKillsTheRunnerAndGemsReviveItAtARisingCostElseTheStoreOpens()
		{
			// The saved keys mark the tutorials done, so a death goes straight to the paid revive,
			// and give 10 gems.
			Boot(",\"TutorialRobotDone\":1,\"TutorialRunDone\":1,\"RunReviveTutorialDone\":1,\"TotalGems\":10");
			StartRun(500);
			Listen(NotifyType.RunPitKillPlayer, NotifyType.RunPlayerStartRun);
			Shown("UIRevive");
			Assert.Equal(1, Count(NotifyType.RunPitKillPlayer));
			// The pit near x = 160 kills the runner. The first revive costs 5, and its countdown
			// label drops by 1 over 30 frames.
			Assert.InRange(Runner.transform.position.x, 158f, 162f);
			Assert.Contains("CostLabel=\"5(g)\"", Show());
			Assert.Contains("TutorialText=\"Jump over the pit!\"", Show());
			UILabel count = Commands.FindPath("UI Root/UIRevive/ReviveProgressBar/Count").GetComponent<UILabel>();
			string before = count.text;
			Run("frames 30");
			Assert.Equal(int.Parse(before) - 1, int.Parse(count.text));

			Run("click \"UI Root/UIRevive/OnRevive\"");
			// Reviving spends 5 of the 10 gems. The run restarts past the pit with a shield that
			// is gone within 170 frames.
			Assert.Equal(5, Udm.GetInt("TotalGems", 0));
			Until(() => Count(NotifyType.RunPlayerStartRun) == 1, 120);
			Assert.True(Runner.IsShielded());
			Assert.True(Runner.transform.position.x > 161f);
			Run("frames 170");
			Assert.False(Runner.IsShielded());

			// The D key kills the runner. The second revive costs 7, more than the 5 gems left, so
			// the coin store opens and the gems stay at 5.
			Run("key D");
			Shown("UIRevive");
			Assert.Contains("CostLabel=\"7(g)\"", Show());
			Run("click \"UI Root/UIRevive/OnRevive\"");
			Shown("UIStoreCoins");
			Assert.Equal(5, Udm.GetInt("TotalGems", 0));
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>The run scene as the host builds it, then changed by edit before it loads.</summary>
		static void EditRunScene(Action<GameObject> edit)
		{
			// Registering under the run scene's name replaces how that scene is built:
			// BuildRunWorld runs first, then edit receives the Sections object. It only takes
			// effect on the next load, so it must come before StartRun.
			Engine.RegisterScene(Scene.RunSceneName, () =>
			{
				Scene.BuildRunWorld();
				edit(Commands.FindPath(Scene.RunSceneName + "/RunWorld/Sections"));
			});
		}

		[Fact]
		public void AReviveAfterAFallIntoAWidePitLandsOnTheGroundPastIt()
		{
			Boot(",\"TutorialRobotDone\":1,\"TutorialRunDone\":1,\"RunReviveTutorialDone\":1,\"TotalGems\":10");
			// The pit's far floor starts 14 m past its near edge instead of 3 m.
			EditRunScene(sections =>
			{
				Transform far = sections.transform.Find("SectionPit00/GroundR");
				// The floor's centre at 17.75 less half its 4.5 width puts its near edge at local
				// x = 15.5.
				far.localPosition = new Vector3(17.75f, -1f, 0f);
				far.GetComponent<BoxCollider2D>().size = new Vector2(4.5f, 2f);
			});
			StartRun(500);
			Listen(NotifyType.RunPlayerDying, NotifyType.RunPlayerStartRun);
			Shown("UIRevive");
			Run("click \"UI Root/UIRevive/OnRevive\"");
			Until(() => Count(NotifyType.RunPlayerStartRun) == 1, 120);
			Run("frames 30");
			// A single dying post shows the revived runner did not fall again, and it lands beyond
			// the widened pit.
			Assert.Equal(1, Count(NotifyType.RunPlayerDying));
			Assert.True(Runner.IsGrounded());
			Assert.True(Runner.transform.position.x > 175.5f);
		}

		[Fact]
		public void AnAutoPartNeverPicksASectionOfFrequencyZero()
		{
			Boot();
			// The flat section (frequency 1) moves behind the end section and the others of frequency 0.
			EditRunScene(sections =>
			{
				Transform flat = sections.transform.Find("SectionFlat00");
				// Detaching and re-attaching to the same parent moves the flat section to the end
				// of the child list.
				flat.parent = null;
				flat.parent = sections.transform;
			});
			StartRun(500);
			GameObject generator = Commands.FindPath("GameMgr/RunWorld/GroundGenerator");
			Until(() => generator.GetComponentsInChildren<DataSection>().Length >= 2, 300);
			string[] placed = generator.GetComponentsInChildren<DataSection>().OrderBy(ds => ds.transform.position.x).Select(ds => ds.name).Take(2).ToArray();
			// The first two placed sections are both copies of the flat section, so frequency 0
			// sections were never chosen.
			Assert.Equal(new[] { "SectionFlat00(Clone)", "SectionFlat00(Clone)" }, placed);
		}

		[Fact]
		public void BeforeTheRobotTutorialADeathIsRevivedForFree()
		{
			Boot();
			StartRun(500);
			Listen(NotifyType.RunPlayerDead, NotifyType.PlayerRevive, NotifyType.RunPlayerStartRun);
			// Before the robot tutorial, a death shows the shield tutorial with time stopped.
			// Cancelling it revives the runner: PlayerRevive posts once, RunPlayerDead never does,
			// and the revive screen never appears.
			Run("key D");
			Shown("UITutorial");
			Assert.Contains("Label1=\"You are back, with a shield!\"", Show());
			Assert.Equal(0f, Time.timeScale);
			Run("click \"UI Root/UITutorial/PermaShieldTutorial/OnCancel\"");
			Until(() => Count(NotifyType.RunPlayerStartRun) == 1, 120);
			Assert.Equal(0, Count(NotifyType.RunPlayerDead));
			Assert.Equal(1, Count(NotifyType.PlayerRevive));
			Assert.False(Ui("UIRevive").gameObject.activeSelf);
			// Before the run tutorial is done the revive shield lasts.
			Run("frames 200");
			Assert.True(Runner.IsShielded());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheFirstReviveScreenShowsTheReviveTutorialAndOnlyAfterItDoesSkipEndTheCountdown()
		{
			Boot(",\"TutorialRobotDone\":1");
			StartRun(500);
			// With only the robot tutorial done, the first death shows the revive tutorial with
			// time stopped. An Escape while the tutorial is up does not end the countdown.
			Run("key D");
			Shown("UITutorial");
			Assert.Contains("Label1=\"You fell! Spend gems to revive and run on.\"", Show());
			Assert.Equal(0f, Time.timeScale);
			Run("key Escape");
			Run("click \"UI Root/UITutorial/ReviveTutorial/OnCancel\"");
			// Once the tutorial is saved as done and the revive screen has focus, Escape skips the
			// countdown into the summary.
			Until(() => Udm.GetInt("RunReviveTutorialDone", 0) == 1);
			Assert.Equal("UIRevive", Focus());
			Run("key Escape");
			Shown("UIStageSummary");
		}

		[Fact]
		public void AnExpiredReviveShowsTheSummaryWhoseRetryRestartsAndMapLeaves()
		{
			// With both tutorials done, a death goes straight to the paid revive, and Escape lets
			// it expire into the losing summary.
			Boot(",\"TutorialRobotDone\":1,\"RunReviveTutorialDone\":1");
			StartRun(500);
			Run("frames 30");
			Run("key D");
			Shown("UIRevive");
			Run("key Escape");
			Shown("UIStageSummary");
			string shown = Show();
			Assert.Contains("Experience=\"0xp\"", shown);
			Assert.Contains("LoseLabel=\"YOU LOSE\"", shown);
			Assert.Contains("LoseButtons/OnRetry LoseButtons/OnMap", shown);
			Assert.False(Ui("UIRevive").gameObject.activeSelf);

			// Retry goes back to the tap screen with the runner stopped at x = 0 and the distance
			// reset to 0, and a tap runs again.
			Run("click \"UI Root/UIStageSummary/LoseButtons/OnRetry\"");
			Shown("UITapToStart");
			Assert.True(Runner.IsStop());
			Assert.Equal(0, (int)Runner.transform.position.x);
			Assert.Equal(0, Udm.GetInt("RunPlayerDistance", -1));
			Run("tap");
			Run("frames 30");
			Assert.True(Runner.transform.position.x > 5f);

			Run("key D");
			Shown("UIRevive");
			Run("key Escape");
			Shown("UIStageSummary");
			// Map from the losing summary returns to the world map and leaves the runner inactive.
			Run("click \"UI Root/UIStageSummary/LoseButtons/OnMap\"");
			Shown("UIWorldMap");
			Assert.Equal("worldmap", State());
			Assert.False(Runner.gameObject.activeInHierarchy);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void PauseStopsTimeUntilContinueOrEscapeAndRetryOrQuitLeaveIt()
		{
			Boot();
			StartRun(500);
			Run("click \"UI Root/UINemesisHUD/OnPause\"");
			// Pausing sets timeScale to 0, and the runner does not move while the pause screen
			// shows.
			Assert.Equal(0f, Time.timeScale);
			float x = Runner.transform.position.x;
			Shown("UIPause");
			Assert.Equal(x, Runner.transform.position.x);
			Run("click \"UI Root/UIPause/OnContinue\"");
			Assert.Equal(1f, Time.timeScale);

			Run("click \"UI Root/UINemesisHUD/OnPause\"");
			Shown("UIPause");
			// Escape on the pause screen acts like Continue and lets the runner move on.
			Run("key Escape");
			Assert.Equal(1f, Time.timeScale);
			Run("frames 10");
			Assert.True(Runner.transform.position.x > x + 2f);

			Run("click \"UI Root/UINemesisHUD/OnPause\"");
			Shown("UIPause");
			// Both Retry and Quit leave the pause with timeScale back at 1.
			Run("click \"UI Root/UIPause/OnRetry\"");
			Assert.Equal(1f, Time.timeScale);
			Shown("UITapToStart");
			Assert.True(Runner.IsStop());
			Run("tap");
			Run("click \"UI Root/UINemesisHUD/OnPause\"");
			Shown("UIPause");
			Run("click \"UI Root/UIPause/OnQuit\"");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("worldmap", State());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheTargetDistanceEndsTheRunAsAWinButAnEndlessRunNeverEnds()
		{
			Boot();
			Listen(NotifyType.RunEndReached);
			// With a 60 m target the run ends as a win within 300 frames at exactly 60 m, marks
			// the run tutorial done and earns 60 xp.
			StartRun(60);
			Shown("UIStageSummary", 300);
			Assert.Equal(1, Count(NotifyType.RunEndReached));
			Assert.Equal(60, Udm.GetInt("RunPlayerDistance", 0));
			Assert.Equal(1, Udm.GetInt("TutorialRunDone", 0));
			Assert.Equal(60, Udm.GetInt("PlayerExperience", 0));
			string shown = Show();
			Assert.Contains("Experience=\"60xp\"", shown);
			Assert.Contains("WinLabel=\"YOU WIN\"", shown);
			Assert.Contains("buttons: WinButtons/OnMap", shown);
			Run("click \"UI Root/UIStageSummary/WinButtons/OnMap\"");
			Shown("UIWorldMap");

			// Passing -1 saves endless mode. After 200 frames no further end has posted and no
			// terminal section has been generated.
			StartRun(-1);
			Assert.True(Udm.GetBool("RunIsEndlessMode", false));
			Run("frames 200");
			Assert.Equal(1, Count(NotifyType.RunEndReached));
			Assert.True(Udm.GetInt("RunPlayerDistance", 0) > 60);
			Assert.DoesNotContain(Commands.FindPath("GameMgr/RunWorld/GroundGenerator").GetComponentsInChildren<DataSection>(), ds => ds.terminalSection);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void WonRunsExperienceRaisesTheLevelAlongTheCurveWithCoinsRewardAndTheNextGoals()
		{
			// 750 saved plus 60 earned gives 810 xp, enough for level 1, with 200 coins and an XP
			// bar near 0.01.
			Boot(",\"PlayerExperience\":750");
			Listen(NotifyType.PlayerLevelUp);
			StartRun(60);
			Shown("UIStageSummary", 300);
			Assert.Equal(1, Udm.GetInt("PlayerLevel", 0));
			Assert.Equal(1, Count(NotifyType.PlayerLevelUp));
			Assert.Equal(200, Udm.GetInt("TotalCoins", 0));
			Assert.Equal(0, Udm.GetInt("RunsSinceLevelUp", -1));
			Assert.Contains("XPBar=0.01", Show());
			Assert.False(Ui("UIReward").gameObject.activeSelf);
			Run("click \"UI Root/UIStageSummary/WinButtons/OnMap\"");
			Shown("UIWorldMap");
			Run("click \"UI Root/UIWorldMap/OnPlayerLevelBtn\"");
			Shown("UIChecklist");
			// The checklist lists the next level's goals with their progress.
			Assert.Contains("show UIChecklist: Label=\"Double jump 10 times 0/10\" Label=\"Reach 4 runs played 1/4\"\n", Show());
			Run("click \"UI Root/UIChecklist/OnCancel\"");

			// 955 to level 2, then 1120 to level 3: one run crosses both, and level 2 has a reward.
			Udm.SetInt("PlayerExperience", 2020);
			// Starting from level 1 with 2020 + 60 = 2080 xp: 2080 − 955 = 1125 and 1125 − 1120 =
			// 5 is the xp left. That makes three level-ups in all, 1000 more coins and the level 2
			// reward screen.
			StartRun(60);
			Shown("UIStageSummary", 300);
			Assert.Equal(3, Udm.GetInt("PlayerLevel", 0));
			Assert.Equal(3, Count(NotifyType.PlayerLevelUp));
			Assert.Equal(1200, Udm.GetInt("TotalCoins", 0));
			Assert.Equal(5, Udm.GetInt("PlayerExperience", 0));
			Assert.Contains("show UIReward: RewardName=\"Starter Gems\"", Show());
			Assert.Equal("reward_gems", Commands.FindPath("UI Root/UIReward/RewardSprite").GetComponent<UISprite>().spriteName);
			Assert.Empty(Engine.Exceptions);
		}

		/// <summary>
		/// Found by its clone name; it is null once the minion has been destroyed.
		/// </summary>
		static GameObject Minion => GameObject.Find("Minion(Clone)");

		/// <summary>How far the enemy section's minion is ahead of the runner (it walks towards it).</summary>
		static float Gap() => Minion == null ? float.MaxValue : Minion.transform.position.x - Runner.transform.position.x;

		/// <summary>A jump that clears the pit at 160 (the jump is about 4 m long).</summary>
		static void JumpThePit()
		{
			// Waits up to 600 frames for the runner to pass 157.5, then jumps.
			Until(() => Runner.transform.position.x > 157.5f, 600);
			Run("key Space");
		}

		[Fact]
		public void ThePowerUpSectionsSwordShowsOnTheHudAndTheNextWithinTheSpacingIsGone()
		{
			Boot(",\"TutorialPermaShield\":1");
			StartRun(500);
			Listen(NotifyType.PowerUpCollect);
			// Coming down on the sword, the runner's body and its jump trigger touch it at once: one pickup.
			Until(() => Runner.transform.position.x > 117f, 400);
			// A jump at x = 117 brings the runner down onto the sword.
			Run("key Space");
			Until(() => Count(NotifyType.PowerUpCollect) > 0, 30);
			Assert.Contains("PowerUp=\"SWORD\"", Show());

			// The pit kills; the free revive's shield carries the runner past the minion and the
			// second power-up section (at 240, within 150 m of the first).
			Until(() => Runner.transform.position.x > 262f, 900);
			Assert.Equal(1, Count(NotifyType.PowerUpCollect));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheSwordSlashesTheWalkingEnemy()
		{
			Boot(",\"TutorialRobotDone\":1");
			StartRun(500);
			JumpThePit();
			Listen(NotifyType.RunSwordKillEnemy);
			// Once the minion is within 5 m, X slashes it. RunSwordKillEnemy posts within 15
			// frames and the minion is gone a frame later.
			Until(() => Gap() < 5f, 150);
			Run("key X");
			Until(() => Count(NotifyType.RunSwordKillEnemy) == 1, 15);
			Run("frames 1");
			Assert.Null(Minion);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void RunningIntoTheEnemyKillsTheRunner()
		{
			Boot(",\"TutorialRobotDone\":1,\"RunReviveTutorialDone\":1");
			StartRun(500);
			JumpThePit();
			Listen(NotifyType.RunPlayerDying);
			Shown("UIRevive");
			Assert.Equal(1, Count(NotifyType.RunPlayerDying));
			// After clearing the pit, running on into the minion kills the runner between 185 and
			// 195, with the minion still alive.
			Assert.InRange(Runner.transform.position.x, 185f, 195f);
			Assert.NotNull(Minion);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AJumpOntoTheEnemyStompsItAndBounces()
		{
			Boot(",\"TutorialPermaShield\":1");
			StartRun(500);
			Listen(NotifyType.RunPlayerStartRun, NotifyType.RunPlayerJumpOverEnemy);
			// The pit kills; the free revive swaps the sword (which would slash in the air) for a shield.
			Until(() => Count(NotifyType.RunPlayerStartRun) == 1, 600);
			Until(() => Gap() < 4.5f, 150);
			// Jumping within 4.5 m lands on the minion: RunPlayerJumpOverEnemy posts, the runner
			// bounces upward and the minion is destroyed.
			Run("key Space");
			Until(() => Count(NotifyType.RunPlayerJumpOverEnemy) == 1, 15);
			Assert.True(Runner.rigidbody2D.velocity.y > 0f);
			Run("frames 1");
			Assert.Null(Minion);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheEnemyWalksIntoThePitPastTheTutorialTriggerWhileTheRunnerLiesInIt()
		{
			Boot(",\"TutorialRobotDone\":1,\"RunReviveTutorialDone\":1");
			StartRun(500);
			Listen(NotifyType.RunPitKillPlayer, NotifyType.RunPitKillEnemy);
			// Without a jump the runner dies in the pit and the minion later walks in too.
			// TutorialRunDone stays 0, so the minion passing the tutorial trigger does not
			// complete it.
			Until(() => Count(NotifyType.RunPitKillEnemy) == 1, 1200);
			Assert.Equal(1, Count(NotifyType.RunPitKillPlayer));
			Run("frames 1");
			Assert.Null(Minion);
			Assert.Equal(0, Udm.GetInt("TutorialRunDone", 0));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void PassingThePitMarksTheRunTutorialDoneSoARevivesShieldRunsOut()
		{
			Boot(",\"TutorialPermaShield\":1");
			StartRun(500);
			JumpThePit();
			// Just past 173 the run tutorial is not yet done, and within 10 frames it is. A later
			// death then gives a free revive whose shield runs out within 160 frames, unlike
			// before the tutorial.
			Until(() => Runner.transform.position.x > 173f, 60);
			Assert.Equal(0, Udm.GetInt("TutorialRunDone", 0));
			Until(() => Udm.GetInt("TutorialRunDone", 0) == 1, 10);
			Run("key D");
			Until(() => Runner.IsShielded(), 120);
			Until(() => !Runner.IsShielded(), 160);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void CoinsCollectedShowOnTheHudInTheSummaryAndInTheWallet()
		{
			Boot(",\"TutorialRobotDone\":1,\"RunReviveTutorialDone\":1,\"TotalCoins\":100");
			StartRun(500);
			JumpThePit();
			Until(() => Gap() < 5f, 150);
			Run("key X");
			// The slain minion's coins bring the run count to 5. The wallet rises from 100 to 105
			// during the run, not only at the summary.
			Until(() => Udm.GetInt("CurrentCoins", 0) == 5, 400);
			Run("frames 1");
			Assert.Matches("show UINemesisHUD:.* CurrentCoins=\"5\\(c\\)\"", Show());
			Assert.Equal(105, Udm.GetInt("TotalCoins", 0));

			Run("key D");
			Shown("UIRevive");
			Run("key Escape");
			Shown("UIStageSummary");
			Assert.Matches("show UIStageSummary:.* CurrentCoins=\"5\\(c\\)\"", Show());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void SpeedFollowsTheFarthestThresholdReachedAndDefaultsWithoutOne()
		{
			Boot();
			StartRun(500);
			// Each DistanceSpeed pairs a distance with a speed, and the speed of the farthest
			// threshold passed applies: 8 before 20 m, 16 after. An empty list falls back to 10.
			Runner.speedTarget = new List<RunnerController.DistanceSpeed> { new RunnerController.DistanceSpeed(0f, 8f), new RunnerController.DistanceSpeed(20f, 16f) };
			Run("frames 2");
			Assert.Equal(8f, Runner.speedCurrent);
			Until(() => Runner.transform.position.x > 21f, 120);
			Run("frames 1");
			Assert.Equal(16f, Runner.speedCurrent);
			Runner.speedTarget = new List<RunnerController.DistanceSpeed>();
			Run("frames 1");
			Assert.Equal(10f, Runner.speedCurrent);
		}

		[Fact]
		public void GoalsCountTheirNotificationsCompleteOnTheHudPersistAndShowInTheChecklist()
		{
			Boot();
			// A goal disabled and enabled again keeps counting.
			GameObject goal = GameObject.Find("WorldData/Achievements/Level0/GoalJump10");
			goal.SetActive(false);
			goal.SetActive(true);
			StartRun(500);
			for (int i = 0; i < 10; i++)
			{
				Until(() => Runner.IsGrounded(), 60);
				Run("key Space");
			}
			// Jumps are tracked under the goal's name plus ".Track." and the notification type.
			// The state is saved as the AchievementState value.
			Assert.Equal(10, Udm.GetInt("GoalJump10.Track.RunPlayerFirstJump", 0));
			Until(() => Show().Contains("Text=\"Jump 10 times\""), 30);
			Assert.Equal((int)AchievementState.Completed, Udm.GetInt("GoalJump10.State", 0));

			// The saved goals come back with a new start; the checklist lists them.
			Run("frames 1");
			// Engine.Reset followed by Scene.Build restarts without Boot's saved keys; 30 frames
			// bring up the world map with the goals reloaded from the saved values.
			Engine.Reset();
			Scene.Build();
			Run("frames 30");
			Run("click \"UI Root/UIWorldMap/OnPlayerLevelBtn\"");
			Shown("UIChecklist");
			string shown = Show();
			Assert.Contains("Label=\"Jump 10 times\" Check=\"(done)\" Label=\"Double jump 5 times 0/5\" Label=\"Play 3 runs 1/3\" Label=\"Run 300m in one run 0/300\"", shown);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheSummaryRecordsTheHighScoreAndOpensADueDailyReward()
		{
			// A streak started yesterday with none given makes a reward due, so the losing summary
			// opens Day 1. The high score is set to the run's distance.
			DateTime y = DateTime.Now.AddDays(-1);
			Boot(",\"TutorialRobotDone\":1,\"RunReviveTutorialDone\":1,\"DailyRewardStartY\":" + y.Year + ",\"DailyRewardStartM\":" + y.Month +
				",\"DailyRewardStartD\":" + y.Day + ",\"DailyRewardCount\":0");
			StartRun(500);
			Run("frames 45");
			Run("key D");
			Shown("UIRevive");
			Run("key Escape");
			Shown("UIDailyReward");
			int meters = Udm.GetInt("RunPlayerDistance", 0);
			Assert.True(meters > 10);
			Assert.Equal(meters, Udm.GetInt("HighScoreDistance", 0));
			Assert.Contains("Day=\"Day 1\"", Show());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
