/*
 * Tests for prizes, daily rewards, settings, coin sound pitch and several UI widgets, most of them
 * driven through the host's boot scene, its text commands ("click", "frames", "tap") and the
 * Show() dump of the visible UI. Both classes derive from TestScene, whose helpers (BootToMap,
 * Show, Focus, CaptureLog) and the shared save store Udm carry state between the steps of one
 * test. The prize test works directly on the static DataPrize store and its file, with no boot.
 * The daily-reward tests write a streak start date and a given-count into Udm with Start, then
 * build a DailyReward that reads them and may rewrite them.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PrizeTests : TestScene
	{
		/// <summary>
		/// Load creates the prize file when none exists. Codes are matched by exact case, so "l10"
		/// finds nothing while "L10" finds the default entry.
		/// </summary>
		[Fact]
		public void PrizesLoadSaveAndFallBackToTheDefaults()
		{
			string file = DataPrize.GetFilePath();
			DataPrize.Load();
			Assert.True(File.Exists(file));
			Assert.Equal("P10 Load", DataPrize.GetByCode("L10").name);
			Assert.Null(DataPrize.GetByCode("l10"));
			Assert.Equal("n9", DataPrize.GetByName("a Nexus 9").code);

			// AddOrReplace adds a new code and replaces an existing one. Save then Load shows that
			// both changes survive the round trip through the file.
			DataPrize.AddOrReplace(new InfoPrize("tab", "a Tablet", "tab.png"));
			DataPrize.AddOrReplace(new InfoPrize("L10", "P10 Credit", ""));
			DataPrize.Save();
			DataPrize.Load();
			Assert.Equal("a Tablet", DataPrize.GetByCode("tab").name);
			Assert.Equal("P10 Credit", DataPrize.GetByCode("L10").name);
			// The replacement for L10 gave an empty icon, yet the reloaded entry still ends in the
			// default icon name, so an empty icon does not clear it.
			Assert.EndsWith("UI_MB_load.png", DataPrize.GetByCode("L10").icon);

			// A file that cannot be read as prizes makes Load fall back to the defaults: the added
			// "tab" is gone and L10 has its default name again.
			File.WriteAllText(file, "not a prize file");
			DataPrize.Load();
			Assert.Null(DataPrize.GetByCode("tab"));
			Assert.Equal("P10 Load", DataPrize.GetByCode("L10").name);
		}

		[Fact]
		public void ThePrizeListShowsThePrizes()
		{
			BootToMap();
			Commands.Run("click UI Root/UIWorldMap/OnPrizesBtn");
			Commands.Run("frames 10");
			string shown = Show();
			Assert.Contains("show focus UIPrizeList", shown);
			// The list joins prize names with ", " in one Prizes label; the two checks pin its
			// start and its end.
			Assert.Contains("Prizes=\"P10 Load, P20 Load,", shown);
			Assert.Contains("a Nexus 6, a Nexus 9\"", shown);
		}

		/// <summary>
		/// Stores the streak start as today minus daysAgo days, so a negative value gives a future
		/// date. Year, month and day go into separate Udm ints, next to the count of rewards
		/// already given.
		/// </summary>
		static void Start(int daysAgo, int count)
		{
			DateTime d = DateTime.Now.Date.AddDays(-daysAgo);
			Udm.SetInt("DailyRewardStartY", d.Year);
			Udm.SetInt("DailyRewardStartM", d.Month);
			Udm.SetInt("DailyRewardStartD", d.Day);
			Udm.SetInt("DailyRewardCount", count);
		}

		/// <summary>
		/// Rebuilds the start date from the three stored ints. The DateTime constructor throws if
		/// they do not form a valid date.
		/// </summary>
		static DateTime StartDate()
		{
			return new DateTime(Udm.GetInt("DailyRewardStartY"), Udm.GetInt("DailyRewardStartM"), Udm.GetInt("DailyRewardStartD"));
		}

		[Fact]
		public void DailyRewardDatesKeepOrRestartTheStreak()
		{
			// Straight after boot no reward is due, and the start date is today.
			BootToMap();
			DateTime today = DateTime.Now.Date;
			Assert.False(new DailyReward().Exists());
			Assert.Equal(today, StartDate());

			// A streak started yesterday with none given has one reward due. Given() clears it for
			// this instance and for a new one, and raises the count to 1.
			Start(1, 0);
			DailyReward first = new DailyReward();
			Assert.True(first.Exists());
			first.Given();
			Assert.False(first.Exists());
			Assert.False(new DailyReward().Exists());
			Assert.Equal(1, Udm.GetInt("DailyRewardCount"));

			// Started 3 days ago with 2 given, the streak is kept: a reward is due and the count
			// stays 2. Started 5 days ago with only 1 given, it restarts: the count goes to 0, the
			// start moves to yesterday and a reward is still due.
			Start(3, 2);
			Assert.True(new DailyReward().Exists());
			Assert.Equal(2, Udm.GetInt("DailyRewardCount"));

			Start(5, 1);
			Assert.True(new DailyReward().Exists());
			Assert.Equal(0, Udm.GetInt("DailyRewardCount"));
			Assert.Equal(today.AddDays(-1), StartDate());

			// A start date in the future is reset to today, with nothing due.
			Start(-1, 0);
			Assert.False(new DailyReward().Exists());
			Assert.Equal(today, StartDate());
		}

		[Fact]
		public void ClaimingTheDailyRewardGivesTheDaysPrize()
		{
			BootToMap();
			// Start(3, 2) makes the third day due. Claiming it adds 2 gems, raises the count from
			// 2 to 3 and returns the focus to the world map.
			Start(3, 2);
			GameMgr.Instance.GetDailyReward().Show();
			Commands.Run("frames 10");
			Assert.Contains("show UIDailyReward: Day=\"Day 3\" Prize=\"2 Gems\"", Show());
			Commands.Run("click UI Root/UIDailyReward/OnClaim");
			Commands.Run("frames 10");
			Assert.Equal(2, Udm.GetInt("TotalGems"));
			Assert.Equal(3, Udm.GetInt("DailyRewardCount"));
			Assert.Equal("UIWorldMap", Focus());
		}

		[Fact]
		public void SettingsTogglesTakeEffectAndPersist()
		{
			BootToMap();
			Commands.Run("click UI Root/UIWorldMap/OnSettingsBtn");
			Commands.Run("frames 10");
			Assert.Contains("Music=\"MUSIC ON\" Sound=\"SOUND ON\"", Show());
			Commands.Run("click UI Root/UISettings/OnMusicBtn");
			Commands.Run("click UI Root/UISettings/OnSoundBtn");
			Assert.Contains("Music=\"MUSIC OFF\" Sound=\"SOUND OFF\"", Show());
			// The "prefs" command prints key=value. Muting music sets BGMusicMute to 1 and mutes
			// the background source at once.
			Assert.Contains("BGMusicMute=1", Commands.Run("prefs BGMusicMute"));
			Assert.True(GameObject.Find("BGMusicSource").GetComponent<AudioSource>().mute);
			AudioClip clip = new AudioClip();
			GameMgr.Instance.GetAudioMgr().PlaySFX(clip, 1f);
			// With sound off, PlaySFX leaves the clip on no source under AudioMgrObj.
			Assert.DoesNotContain(GameObject.Find("AudioMgrObj").GetComponentsInChildren<AudioSource>(), s => s.lastOneShot == clip);

			// Engine.Reset followed by a second boot shows that both mutes are restored from the
			// saved prefs.
			Engine.Reset();
			BootToMap();
			Assert.True(GameObject.Find("BGMusicSource").GetComponent<AudioSource>().mute);
			Assert.Equal(1, PlayerPrefs.GetInt("SFXMute", 0));
			Commands.Run("click UI Root/UIWorldMap/OnSettingsBtn");
			Commands.Run("frames 10");
			Assert.Contains("Music=\"MUSIC OFF\" Sound=\"SOUND OFF\"", Show());
		}

		[Fact]
		public void CoinPickupsRiseInPitchInAStreak()
		{
			BootToMap();
			AudioMgr audio = GameMgr.Instance.GetAudioMgr();
			// Each gap is the frame time before the next pickup. In the expected pitches, closely
			// spaced pickups step up by 0.1 and the 1 s gap starts again at 1.
			foreach (float gap in new[] { 1f, 0.1f, 0.1f, 1f, 0.01f, 0.1f })
			{
				Engine.Frame(gap);
				audio.PlayCoinCollect();
			}
			// Pitches are rounded to two decimals to avoid float drift from repeated additions.
			Assert.Equal(new[] { 1f, 1.1f, 1.2f, 1f, 1.1f }, new[] { 1, 2, 3, 4, 0 }.Select(i => (float)Math.Round(Coin(i).pitch, 2)));
			Assert.Equal("coin_collect", Coin(1).lastOneShot.name);
			// Fifteen more pickups 0.1 s apart would climb well past 2 in steps of 0.1, so the
			// exact 2 shows the pitch is capped there.
			for (int i = 0; i < 15; i++)
			{
				Engine.Frame(0.1f);
				audio.PlayCoinCollect();
			}
			Assert.Equal(2f, Coin(0).pitch);
		}

		static AudioSource Coin(int i)
		{
			return GameObject.Find("coinSource" + i).GetComponent<AudioSource>();
		}
	}

	public class WidgetTests : TestScene
	{
		[Fact]
		public void ComicsUnlockByLevelAndAClickSelectsOne()
		{
			BootToMap();
			// At player level 3 the third comic is listed but off and labelled LOCKED. The click
			// command refuses a disabled button, while clicking Comic1 posts ComicSelected once
			// and shows its title as selected.
			Udm.SetInt("PlayerLevel", 3);
			int posts = 0;
			GameMgr.Instance.GetNotifyMgr().AddListener(NotifyType.ComicSelected, n => posts++);
			Commands.Run("click UI Root/UIWorldMap/OnComicsBtn");
			Commands.Run("frames 10");
			string shown = Show();
			Assert.Contains("Comic0 Comic1 Comic2(off)", shown);
			Assert.Contains("Title=\"Origin\" Title=\"Night Run\" Title=\"Kaiju Rising\" Locked=\"LOCKED\"", shown);
			Assert.Contains("error: button disabled", Commands.Run("click UI Root/UIHQComics/Comic2"));
			Commands.Run("click UI Root/UIHQComics/Comic1");
			Assert.Equal(1, posts);
			Assert.Contains("Selected=\"Night Run\"", Show());
		}

		[Fact]
		public void SavedValuesShowWhilePaused()
		{
			BootToMap();
			// With timeScale at 0, values written to Udm still reach the pause screen's labels
			// within a few frames.
			Time.timeScale = 0f;
			GameMgr.Instance.GetUIMgr().ShowUI("UIPause");
			Commands.Run("frames 10");
			Assert.DoesNotContain("ENDLESS RUN", Show());
			Udm.SetInt("TotalCoins", 77);
			Udm.SetBool("RunIsEndlessMode", true);
			Commands.Run("frames 5");
			string shown = Show();
			Assert.Contains("TotalCoins=\"77(c)\"", shown);
			Assert.Contains("Endless=\"ENDLESS RUN\"", shown);
		}

		[Fact]
		public void QualityFollowsScreenSizeAndFrameRate()
		{
			// CaptureLog collects the log output of the action. After boot and 180 frames the
			// quality is set to 1; then 60 frames of 0.1 s each (10 frames a second) drop it to 0.
			string log = CaptureLog(() =>
			{
				BootToMap();
				Commands.Run("frames 180");
			});
			Assert.Contains("Change Quality to 1", log);
			log = CaptureLog(() =>
			{
				for (int i = 0; i < 60; i++)
					Engine.Frame(0.1f);
			});
			Assert.Contains("Change Quality to 0", log);
		}

		[Fact]
		public void TheTooltipClosesOnATapAfterItsDelay()
		{
			BootToMap();
			UIMgr ui = GameMgr.Instance.GetUIMgr();
			// A tap straight after showing is ignored and the tooltip stays. After 15 frames a tap
			// closes it.
			ui.ShowUI("UITooltip", new Hashtable { { "label", "Tap to jump" } });
			Commands.Run("tap");
			Assert.Contains("show UITooltip: Label=\"Tap to jump\"", Show());
			Commands.Run("frames 15");
			Commands.Run("tap");
			Commands.Run("frames 10");
			Assert.False(ui.IsUIActive("UITooltip"));
		}

		[Fact]
		public void TapToStartPostsOnlyAfterItsTransition()
		{
			BootToMap();
			int taps = 0;
			GameMgr.Instance.GetNotifyMgr().AddListener(NotifyType.UITapToStart, n => taps++);
			// A tap before the screen's transition posts nothing; after 10 frames a tap posts
			// UITapToStart once.
			GameMgr.Instance.GetUIMgr().ShowUI("UITapToStart");
			Commands.Run("tap");
			Assert.Equal(0, taps);
			Commands.Run("frames 10");
			Commands.Run("tap");
			Assert.Equal(1, taps);
		}

		[Fact]
		public void ResourcesLoaderClonesACategoryUnderItsParent()
		{
			// The prefab is inactive and has a child Sprite, and is registered under the path
			// "Robots/RoboV". The loader sits on a root with a RobotChars child, and loading
			// RobotChar takes one frame. The result is a single new object named without a
			// "(Clone)" suffix, parented under RobotChars, with the child copied.
			GameObject prefab = new GameObject("RoboV");
			prefab.SetActive(false);
			new GameObject("Sprite").transform.parent = prefab.transform;
			Engine.RegisterPrefab("Robots/RoboV", prefab);
			GameObject root = new GameObject("RobotWorld");
			GameObject parent = new GameObject("RobotChars");
			parent.transform.parent = root.transform;
			ResourcesLoader loader = root.AddComponent<ResourcesLoader>();
			loader.Load(ResourcesType.RobotChar);
			Engine.Frame(0.1f);
			Assert.True(loader.IsLoadDone());
			GameObject clone = Assert.Single(loader.GetLoadedObjects());
			Assert.NotSame(prefab, clone);
			Assert.Equal("RoboV", clone.name);
			Assert.Same(parent.transform, clone.transform.parent);
			Assert.NotNull(clone.transform.Find("Sprite"));
		}
	}
}
