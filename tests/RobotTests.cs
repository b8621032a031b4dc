/*
 * Robot fight tests in two halves. Scene tests boot saved data with Fight, press attack keys and
 * poll HUD labels with FramesUntil, so they do not depend on exact frame counts, and each ends by
 * asserting that the engine recorded no exceptions. Rule tests build InfoRobotAttack, RobotAttack
 * and behaviours directly to check the damage, heal, cooldown, range, level and ownership rules.
 */
using System.Collections;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Robot fights ("prerobot" → "robot"), through the boot scene the host builds and its commands.</summary>
	public class RobotTests : TestScene
	{
		/// <summary>The text of a label under the UI root ("UIRobotHUD/KaijuHP").</summary>
		static string Label(string path) => Commands.FindPath("UI Root/" + path).GetComponent<UILabel>().text;

		/// <summary>
		/// Boots on saved data at robot level `level`, then continues from the vehicle summary (shown
		/// as the run shows it after the vehicle section) into the fight.
		/// </summary>
		void Fight(int level, string saved = "")
		{
			// The level is appended as a JSON fragment after Boot's own keys, hence the leading
			// comma. The saved text extends it the same way, for example ",\"TotalGems\":6".
			Boot(",\"RobotCurrentLevel\":" + level + saved);
			Hashtable win = new Hashtable();
			win.Add("iswin", true);
			GameMgr.Instance.GetUIMgr().ShowUI("UIVehicleSummary", win);
			Run("frames 10");
			Click("UI Root/UIVehicleSummary/OnContinue");
			// The "robot" state shows that Continue on the summary moved the game into the fight.
			Assert.Equal("robot", State());
		}

		/// <summary>Runs frames until the label at path reads text (at most n frames).</summary>
		static void FramesUntil(string path, string text, int n = 600)
		{
			// The loop stops as soon as the label matches, so n only bounds the wait. If it never
			// matches, the final assert reports the last text seen; with n = 1 at most one frame
			// runs.
			for (int i = 0; i < n && Label(path) != text; i++)
			{
				Run("frames 1");
			}
			Assert.Equal(text, Label(path));
		}

		[Fact]
		public void ContinueFromTheVehicleSummaryStartsTheFightWithAllAttacksOnCooldown()
		{
			Fight(1);
			string shown = Run("show");
			// At robot level 1 the kaiju is the Sandworm with 90 HP, and both of the robot's
			// attacks start on cooldown.
			Assert.Contains("show UIRobotHUD: PlayerHP=\"ROBO-V 100/100\" KaijuHP=\"Sandworm 90/90\" KaijuAttack=\"-\" Attack1=\"1 _AttackSPunch1 cooldown\" Attack2=\"2 _AttackRocket1 cooldown\"", shown);
			Assert.Equal("sandworm_theme", GameObject.Find("BGMusicSource").GetComponent<AudioSource>().clip.name);
			Assert.True(Commands.FindPath("GameMgr/RobotWorld").activeSelf);
			// The punch is ready before the kaiju's first attack, whose label still reads "-".
			FramesUntil("UIRobotHUD/Attack1", "1 _AttackSPunch1 ready");
			Assert.Equal("-", Label("UIRobotHUD/KaijuAttack"));
			FramesUntil("UIRobotHUD/KaijuAttack", "kaiju attacks: _AttackRocket1");
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void APunchHitsTheKaijuAndComesBackOnCooldownAndAHealHealsTheRobot()
		{
			Fight(0);
			FramesUntil("UIRobotHUD/Attack1", "1 _AttackSPunch1 ready");
			Run("key Alpha1");
			Assert.Equal("1 _AttackSPunch1 active", Label("UIRobotHUD/Attack1"));
			Transform robot = Commands.FindPath("GameMgr/RobotWorld/PlayerRobot").transform;
			Run("frames 12");
			// Twelve frames after the key the robot stands at the contact point x = 2. Within 30
			// frames the hit takes the kaiju from 60 to 50 and the robot is back at x = -4, and
			// one frame later the slot is on cooldown.
			Assert.Equal(2f, robot.position.x, 3); // dashed to the kaiju's contact point
			FramesUntil("UIRobotHUD/KaijuHP", "Crabzilla 50/60", 30);
			Assert.Equal(-4f, robot.position.x, 3);
			FramesUntil("UIRobotHUD/Attack1", "1 _AttackSPunch1 cooldown", 1);

			FramesUntil("UIRobotHUD/Attack3", "3 _AttackHeal1 ready");
			// Healing waits until no kaiju attack is under way, so no hit lands during the heal.
			FramesUntil("UIRobotHUD/KaijuAttack", "-");
			// Splitting on space and slash turns "ROBO-V 85/100" into ["ROBO-V", "85", "100"], so
			// index 1 is the current HP.
			int hp = int.Parse(Label("UIRobotHUD/PlayerHP").Split(' ', '/')[1]);
			Run("key Alpha3");
			FramesUntil("UIRobotHUD/Attack3", "3 _AttackHeal1 cooldown", 30);
			Assert.Equal("ROBO-V " + (hp + 15) + "/100", Label("UIRobotHUD/PlayerHP"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AShieldBlocksTheKaijusHit()
		{
			Fight(0);
			FramesUntil("UIRobotHUD/Attack4", "4 _AttackShield1 ready");
			FramesUntil("UIRobotHUD/KaijuAttack", "kaiju attacks: _AttackSword1");
			string hp = Label("UIRobotHUD/PlayerHP");
			Run("key Alpha4");
			// After the shield key, up to 60 frames run while the kaiju's sword attack is still
			// shown; HP unchanged across that attack means the shield blocked it.
			for (int i = 0; i < 60 && Label("UIRobotHUD/KaijuAttack") == "kaiju attacks: _AttackSword1"; i++)
			{
				Run("frames 1");
			}
			Assert.Equal(hp, Label("UIRobotHUD/PlayerHP"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheKaijusCounterInterruptsTheRobotsAttack()
		{
			Fight(1);
			FramesUntil("UIRobotHUD/KaijuAttack", "kaiju attacks: _AttackCounter1");
			Run("key Alpha2");
			// The rocket goes active during the kaiju's counter and then to cooldown, yet the
			// kaiju stays at 90/90: the counter cancelled the hit.
			Assert.Equal("2 _AttackRocket1 active", Label("UIRobotHUD/Attack2"));
			FramesUntil("UIRobotHUD/Attack2", "2 _AttackRocket1 cooldown", 30);
			Assert.Equal("Sandworm 90/90", Label("UIRobotHUD/KaijuHP"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheBazookasChargeWaitsPausedForTheTapThenHitsByItsRange()
		{
			Fight(0);
			FramesUntil("UIRobotHUD/Attack5", "5 _AttackBazooka1 ready");
			Run("key Alpha5");
			// Polls the show output until the charge screen appears; the loop body is empty
			// because the condition does the polling.
			for (int i = 0; i < 30 && !Run("show").Contains("show UIChargeAttack:"); i++) { }
			Assert.Equal(0f, Time.timeScale);
			string hp = Label("UIRobotHUD/KaijuHP");
			// Twenty frames with timeScale 0 leave the kaiju's HP unchanged, so the charge waits
			// for the tap, which restores time to 1.
			Run("frames 20");
			Assert.Equal(hp, Label("UIRobotHUD/KaijuHP"));
			Run("tap");
			Assert.Equal(1f, Time.timeScale);
			int before = int.Parse(hp.Split(' ', '/')[1]);
			FramesUntil("UIRobotHUD/Attack5", "5 _AttackBazooka1 cooldown", 30);
			// Crabzilla starts from the HP read before the tap, and the charge this tap lands in
			// takes exactly 20 off.
			Assert.Equal("Crabzilla " + (before - 20) + "/60", Label("UIRobotHUD/KaijuHP"));
			Assert.Empty(Engine.Exceptions);
		}

		static void FramesUntilFocus(string screen, int n = 900)
		{
			// Until polls the focus for up to n frames; the extra 10 frames let the screen finish
			// showing before it is read.
			Until(() => Focus() == screen, n);
			Run("frames 10");
		}

		[Fact]
		public void BeatingTheKaijuShowsTheWinningSummaryAndSavesTheProgress()
		{
			Fight(0);
			// Both attacks are pressed each round, even while on cooldown. The loop ends on "0/60"
			// or after 600 rounds.
			for (int i = 0; i < 600 && Label("UIRobotHUD/KaijuHP") != "Crabzilla 0/60"; i++)
			{
				Run("key Alpha1");
				Run("key Alpha2");
			}
			FramesUntilFocus("UIStageSummary");
			Assert.Contains("show UIStageSummary: WinLabel=\"YOU WIN\" Experience=\"0xp\" Text=\"Kaiju defeated\" KaijuName=\"Crabzilla\"", Run("show"));
			// The prefs command answers one line per key, in the order asked, joined by newlines.
			Assert.Equal("prefs TutorialRobotDone=1\nprefs CurrentFightLevel=1\nprefs _AttackSword1=1\nprefs PlayCountRobot=1\nprefs RobotPlayerWin=1",
				Run("prefs TutorialRobotDone CurrentFightLevel _AttackSword1 PlayCountRobot RobotPlayerWin"));
			// The first fight's DataKaiju records the win.
			Assert.Equal(1, GSRobot.GetFights()[0].GetComponent<DataKaiju>().Wins);
			Run("click UI Root/UIStageSummary/WinButtons/OnMap");
			Assert.Equal("worldmap", State());
			Assert.False(Commands.FindPath("GameMgr/RobotWorld").activeSelf);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void LosingOffersTheReviveWhichRevivesWhenPaidAndShowsTheLosingSummaryOnExpiry()
		{
			// With 6 gems the first revive at 5 leaves 1. The next revive costs 7, so it cannot be
			// paid and the screen runs out into the losing summary.
			Fight(1, ",\"TotalGems\":6");
			FramesUntilFocus("UIRevive");
			Assert.Equal("ROBO-V 0/100", Label("UIRobotHUD/PlayerHP"));
			Run("click UI Root/UIRevive/OnRevive");
			Assert.Equal("ROBO-V 100/100", Label("UIRobotHUD/PlayerHP"));
			Assert.Equal("prefs TotalGems=1", Run("prefs TotalGems"));

			FramesUntilFocus("UIRevive");
			Assert.Equal("7(g)", Label("UIRevive/CostLabel"));
			FramesUntilFocus("UIStageSummary", 400);
			Assert.Contains("show UIStageSummary: LoseLabel=\"YOU LOSE\" Experience=\"0xp\" Text=\"The kaiju won\"", Run("show"));
			// "(unset)" marks keys never written: a loss counts the play but saves neither a win
			// nor a fight level.
			Assert.Equal("prefs PlayCountRobot=1\nprefs RobotPlayerWin=(unset)\nprefs CurrentFightLevel=(unset)", Run("prefs PlayCountRobot RobotPlayerWin CurrentFightLevel"));
			Run("click UI Root/UIStageSummary/LoseButtons/OnMap");
			Assert.Equal("worldmap", State());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void PauseStopsTheFightWithTheWorldMapButtonOffAtRobotLevelZeroAndRetryStartsOver()
		{
			Fight(0);
			Run("frames 40");
			Run("key Escape");
			Run("frames 10");
			// At robot level 0 the pause screen shows Quit off. Sixty paused frames leave the
			// punch on cooldown, so cooldowns stop with time.
			Assert.Contains("show UIPause buttons: OnContinue OnRetry OnQuit(off)", Run("show"));
			Assert.Equal(0f, Time.timeScale);
			Run("frames 60");
			Assert.Equal("1 _AttackSPunch1 cooldown", Label("UIRobotHUD/Attack1"));
			Run("key Escape");
			Assert.Equal(1f, Time.timeScale);
			// With n = 1 this only confirms the kaiju is still at full HP after the pause.
			FramesUntil("UIRobotHUD/KaijuHP", "Crabzilla 60/60", 1);
			FramesUntil("UIRobotHUD/Attack1", "1 _AttackSPunch1 ready", 30);
			Run("key Alpha1");
			FramesUntil("UIRobotHUD/KaijuHP", "Crabzilla 50/60", 30);

			Run("key Escape");
			Run("frames 10");
			// Retry restores the kaiju's HP, puts the punch back on cooldown and sets time running
			// again.
			Run("click UI Root/UIPause/OnRetry");
			Assert.Equal("Crabzilla 60/60", Label("UIRobotHUD/KaijuHP"));
			Assert.Equal("1 _AttackSPunch1 cooldown", Label("UIRobotHUD/Attack1"));
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(Engine.Exceptions);
		}

		// ---- the rules the fight rests on ----

		/// <summary>Reads the final damage a behaviour computes at a given charge.</summary>
		class FinalDamage : RobotAttackBehaviour
		{
			/// <summary>
			/// Sets the inherited rangeFactor to the charge before calling ComputeFinalDamage, so
			/// one behaviour can be probed at several charges.
			/// </summary>
			public int At(float charge)
			{
				rangeFactor = charge;
				return ComputeFinalDamage();
			}
		}

		/// <summary>
		/// A fixed attack with damage 10, heal 5, cooldown 2 and tell delay 0.3. The name supplies
		/// the level (its last digit) and the save key used for ownership.
		/// </summary>
		static InfoRobotAttack Info(string name = "_AttackSPunch1")
		{
			InfoRobotAttack info = new InfoRobotAttack();
			info.name = name;
			info.baseDamage = 10;
			info.baseHeal = 5;
			info.baseCooldown = 2;
			info.tellDelay = 0.3f;
			return info;
		}

		static RobotAttack Fired(InfoRobotAttack info, InfoRobotMultiplier mult)
		{
			RobotAttack ra = new RobotAttack(info, mult);
			// Setup is given fresh fighter and target objects, then PreAttack runs; after that
			// GetBehaviour returns the values the multiplier has already scaled.
			ra.Setup(true, new GameObject("Fighter"), new GameObject("Target"), null);
			ra.PreAttack();
			return ra;
		}

		[Fact]
		public void MultipliersScaleTheAttackTruncatedAndANonNegativeTellDelayOverridesTheAttacks()
		{
			Scene.Build();
			InfoRobotMultiplier mult = new InfoRobotMultiplier();
			mult.multDamage = 1.25f;
			mult.multHeal = 1.5f;
			mult.multCooldown = 0.5f;
			RobotAttackBehaviour b = Fired(Info(), mult).GetBehaviour();
			// Scaled values are truncated: 10 × 1.25 = 12.5 gives 12, and 5 × 1.5 = 7.5 gives 7.
			// The multiplier's tellDelay at its default leaves the attack's 0.3.
			Assert.Equal(12, b.damage);
			Assert.Equal(7, b.heal);
			Assert.Equal(0.3f, b.tellDelay);

			// Set to 0, the multiplier's tellDelay replaces the attack's. A null multiplier leaves
			// the base damage of 10.
			mult.tellDelay = 0f;
			Assert.Equal(0f, Fired(Info(), mult).GetBehaviour().tellDelay);
			Assert.Equal(10, Fired(Info(), null).GetBehaviour().damage);

			// Cooldown 2 × 0.5 = 1 s on an attack that was never fired: after 0.9 s it is not
			// ready, and after another 0.1 s it is.
			RobotAttack ra = new RobotAttack(Info(), mult);
			ra.Update(0.9f);
			Assert.False(ra.IsReady());
			ra.Update(0.1f);
			Assert.True(ra.IsReady());
		}

		[Fact]
		public void TheDamageRangeHoldingTheChargeGivesTheDamageTimesTheMultiplier()
		{
			Scene.Build();
			InfoRobotAttack info = Info("_AttackBazooka1");
			// Three ranges: [0, 0.5] gives 10, [0.5, 0.9] gives 20 and [0.9, 1] gives 30.
			foreach (float[] r in new[] { new[] { 10f, 0f, 0.5f }, new[] { 20f, 0.5f, 0.9f }, new[] { 30f, 0.9f, 1f } })
			{
				InfoDamageRange range = new InfoDamageRange();
				range.damage = (int)r[0];
				range.min = r[1];
				range.max = r[2];
				info.infoDamageRange.Add(range);
			}
			// At the shared bound 0.5 the lower range's 10 is returned, the top bound 1 lies
			// inside the last range, and 1.5 matches none and gives 0.
			Assert.Equal(10, info.GetRangeValue(info.infoDamageRange, 0.5f));
			Assert.Equal(30, info.GetRangeValue(info.infoDamageRange, 1f));
			Assert.Equal(0, info.GetRangeValue(info.infoDamageRange, 1.5f));

			FinalDamage b = new GameObject("Fighter").AddComponent<FinalDamage>();
			b.infoAttack = info;
			b.infoMult = new InfoRobotMultiplier();
			b.infoMult.multDamage = 0.75f;
			// A charge of 0.7 falls in the 20 range, and 20 × 0.75 = 15. A charge of 0.95 falls in
			// the 30 range, and 30 × 0.75 = 22.5 truncates to 22.
			Assert.Equal(15, b.At(0.7f));
			Assert.Equal(22, b.At(0.95f));
		}

		[Fact]
		public void TheLevelIsTheAttackNamesLastDigit()
		{
			// Only the final character is parsed, so "_AttackSPunch12" gives 2, not 12. A name
			// ending in no digit throws FormatException.
			Assert.Equal(1, Info("_AttackSPunch1").GetLevel());
			Assert.Equal(2, Info("_AttackSPunch12").GetLevel());
			Assert.Throws<System.FormatException>(() => Info("_AttackSPunch").GetLevel());
		}

		[Fact]
		public void OwnershipIsKeptUnderTheAttacksName()
		{
			Scene.Build();
			// An unsaved attack is not owned. SetOwnedByPlayer(false) still writes the key without
			// marking ownership, and true stores 1.
			InfoRobotAttack info = Info("_AttackSword1");
			Assert.False(info.IsOwnedByPlayer());
			info.SetOwnedByPlayer(false);
			Assert.True(Udm.HasKey("_AttackSword1"));
			Assert.False(info.IsOwnedByPlayer());
			info.SetOwnedByPlayer(true);
			Assert.Equal(1, Udm.GetInt("_AttackSword1", 0));
			Assert.True(info.IsOwnedByPlayer());
		}

		[Fact]
		public void TheCooldownDoesNotRunDuringAnAttack()
		{
			Scene.Build();
			// A fired attack is active, and even 10 s of Update leave its cooldown untouched.
			// Posting RobotAttackDone with this behaviour under "behaviour" ends the attack, after
			// which the 2 s base cooldown makes it ready.
			RobotAttack ra = Fired(Info(), null);
			Assert.True(ra.IsActive());
			ra.Update(10f);
			Assert.False(ra.IsReady());

			Hashtable done = new Hashtable();
			done.Add("behaviour", ra.GetBehaviour());
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RobotAttackDone, this, done);
			Assert.False(ra.IsActive());
			ra.Update(2f);
			Assert.True(ra.IsReady());
		}
	}
}
