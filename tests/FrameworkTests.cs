using System.Collections;
using System.Collections.Generic;
using ALTMiniJSON;
using LORVINEX;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class NotifyMgrTests
	{
		[Fact]
		public void PostWithoutDataDeliversAnEmptyTable()
		{
			var nm = new NotifyMgr();
			Notify got = null;
			nm.AddListener(NotifyType.RunAnyOneMeter, n => got = n);
			nm.PostNotify(NotifyType.RunAnyOneMeter, this);
			// A post with no table is expected to deliver an empty, non-null data table, along
			// with the type and the sender passed in.
			Assert.NotNull(got.data);
			Assert.Empty(got.data);
			Assert.Equal(NotifyType.RunAnyOneMeter, got.type);
			Assert.Same(this, got.sender);
		}

		/// <summary>
		/// xUnit builds a new instance of the test class for each test, so this count starts at 0
		/// every time.
		/// </summary>
		int calls;
		void Count(Notify n) { calls++; }

		[Fact]
		public void ADelegateAddedTwiceIsHeldOnce()
		{
			var nm = new NotifyMgr();
			// Adding the same method twice is expected to register it once. One post gives one
			// call, and after a single RemoveListener the next post gives none.
			nm.AddListener(NotifyType.UIPauseQuit, Count);
			nm.AddListener(NotifyType.UIPauseQuit, Count);
			nm.PostNotify(NotifyType.UIPauseQuit, this);
			Assert.Equal(1, calls);
			nm.RemoveListener(NotifyType.UIPauseQuit, Count);
			nm.PostNotify(NotifyType.UIPauseQuit, this);
			Assert.Equal(1, calls);
		}

		[Fact]
		public void AHandlerMayRemoveItselfDuringDispatch()
		{
			var nm = new NotifyMgr();
			var log = new List<string>();
			NotifyCallback self = null;
			// self starts as null so the lambda can refer to itself. It removes itself during the
			// first post, yet the other handler still runs in that post, so the log reads self,
			// other, other.
			self = n => { log.Add("self"); nm.RemoveListener(NotifyType.RobotAttackDone, self); };
			nm.AddListener(NotifyType.RobotAttackDone, self);
			nm.AddListener(NotifyType.RobotAttackDone, n => log.Add("other"));
			nm.PostNotify(NotifyType.RobotAttackDone, this, new Hashtable { { "behaviour", 1 } });
			nm.PostNotify(NotifyType.RobotAttackDone, this);
			Assert.Equal(new[] { "self", "other", "other" }, log);
		}
	}

	public class UserDataMgrTests : TestScene
	{
		[Fact]
		public void MissingKeysReadAsTheDefaultGivenElseZeroEmptyFalse()
		{
			var udm = new UserDataMgr();
			Assert.False(udm.HasKey("PlayerLevel"));
			Assert.Equal(0, udm.GetInt("PlayerLevel"));
			Assert.Equal(1, udm.GetInt("ReviveCountThisRun", 1));
			Assert.Equal(0f, udm.GetFloat("x_TimeStarted"));
			Assert.Equal(2.5f, udm.GetFloat("RunVehicleMaxDuration", 2.5f));
			Assert.Equal("YOU", udm.GetString("PlayerName", "YOU"));
			// A missing bool returns whichever default is passed, false or true.
			Assert.False(udm.GetBool("TutorialStoreDone", false));
			Assert.True(udm.GetBool("TutorialStoreDone", true));
		}

		[Fact]
		public void ValuesPersistAcrossAReload()
		{
			var udm = new UserDataMgr();
			udm.SetInt("TotalCoins", 120);
			udm.SetFloat("RunVehicleMaxDuration", 3f);
			udm.SetFloat("Speed", 1.25f);
			// The embedded quotes check that string values survive Save and a reload unescaped.
			udm.SetString("UserMIN", "a \"b\"");
			udm.SetBool("TutorialStoreDone", true);
			// AddInt on an absent key is expected to start from 0, so the reload reads 2.
			udm.AddInt("ReviveCountThisRun", 2, false);
			udm.Save();

			// A second instance is built only after Save, since it reads what Save wrote.
			var again = new UserDataMgr();
			Assert.Equal(120, again.GetInt("TotalCoins"));
			Assert.Equal(3f, again.GetFloat("RunVehicleMaxDuration"));
			Assert.Equal(1.25f, again.GetFloat("Speed"));
			Assert.Equal("a \"b\"", again.GetString("UserMIN", ""));
			Assert.True(again.GetBool("TutorialStoreDone", false));
			Assert.Equal(2, again.GetInt("ReviveCountThisRun"));
		}

		[Fact]
		public void SpendingFailsWithoutEnough()
		{
			var udm = new UserDataMgr();
			udm.SetInt("TotalCoins", 100);
			udm.SetInt("TotalGems", 5);
			// A refused spend leaves the balance untouched: 100 minus the accepted 40 leaves 60
			// coins, and the refused 6 gems leave 5.
			Assert.False(udm.UseCoins(101));
			Assert.True(udm.UseCoins(40));
			Assert.False(udm.UseGems(6, "revive", "run_revive"));
			Assert.Equal(60, udm.GetInt("TotalCoins"));
			Assert.Equal(5, udm.GetInt("TotalGems"));
		}

		[Fact]
		public void MigrateCopiesAPlayerPrefsValueIn()
		{
			PlayerPrefs.SetInt("Ach.State", 2);
			PlayerPrefs.SetString("Ach.Name", "first");
			var udm = new UserDataMgr();
			// Both an int and a string are copied from PlayerPrefs. A key absent there adds
			// nothing to the store.
			udm.MigratePlayerPrefsKey("Ach.State");
			udm.MigratePlayerPrefsKey("Ach.Name");
			udm.MigratePlayerPrefsKey("Ach.Missing");
			Assert.Equal(2, udm.GetInt("Ach.State"));
			Assert.Equal("first", udm.GetString("Ach.Name", ""));
			Assert.False(udm.HasKey("Ach.Missing"));
		}

		[Fact]
		public void JsonRoundTripReplacesOrMerges()
		{
			var udm = new UserDataMgr();
			udm.SetInt("b", 1);
			udm.SetString("a", "x");
			string json = udm.ToJSONNormalized();
			// Keys come out sorted, "a" before "b", with no whitespace.
			Assert.Equal("{\"a\":\"x\",\"b\":1}", json);
			udm.SetInt("c", 3);
			// With false the JSON is merged in, so "c" survives. With true the store is replaced:
			// "c" is dropped and "b" stays 1.
			udm.LoadFromJSON(json, false);
			Assert.True(udm.HasKey("c"));
			udm.LoadFromJSON(json, true);
			Assert.False(udm.HasKey("c"));
			Assert.Equal(1, udm.GetInt("b"));
		}
	}

	public class FSMTests
	{
		[Fact]
		public void ExitRunsInTheOldStateThenEnterInTheNew()
		{
			var fsm = new FSM();
			var log = new List<string>();
			// The last argument marks Stop as the start state; the first Update enters it before
			// updating. Exit logs "Stop" and Run's enter logs "Run", so the current state changes
			// between the exit and the enter.
			fsm.AddState("Stop", () => log.Add("enter Stop"), () => log.Add("update " + fsm.GetCurrentState()), () => log.Add("exit " + fsm.GetCurrentState()), true);
			fsm.AddState("Run", () => log.Add("enter " + fsm.GetCurrentState()), () => log.Add("update " + fsm.GetCurrentState()));
			fsm.Update();
			fsm.SetState("Run");
			fsm.Update();
			Assert.Equal(new[] { "enter Stop", "update Stop", "exit Stop", "enter Run", "update Run" }, log);
		}

		[Fact]
		public void TheCurrentStateIsReenteredOnlyWhenForced()
		{
			var fsm = new FSM();
			int enters = 0;
			fsm.AddState("Init", () => enters++, null, null);
			fsm.SetState("Init");
			// Setting the current state again does nothing unless the second argument is true. An
			// unknown name leaves the state as it was.
			fsm.SetState("Init");
			Assert.Equal(1, enters);
			fsm.SetState("Init", true);
			Assert.Equal(2, enters);
			fsm.SetState("Unknown");
			Assert.Equal("Init", fsm.GetCurrentState());
		}

		[Fact]
		public void TheStateHashIsUtilStringToHashOfItsName()
		{
			var fsm = new FSM();
			// IsEmpty is true before any state is added.
			Assert.True(fsm.IsEmpty());
			fsm.AddState("JumpPeak", null, null);
			fsm.AddState("Dead", null, null);
			fsm.SetState("JumpPeak");
			Assert.Equal(Util.StringToHash("JumpPeak"), fsm.GetCurrentStateHash());
			fsm.SetState("Dead");
			Assert.Equal(Util.StringToHash("Dead"), fsm.GetCurrentStateHash());
			Assert.NotEqual(Util.StringToHash("JumpPeak"), fsm.GetCurrentStateHash());
		}
	}

	public class JsonTests
	{
		[Fact]
		public void ReadsTheShapesThePlatformReplies()
		{
			// The reply mixes the value kinds the reader must return: an int, a bool, a date
			// string, a number too big for int, a double, a null and a list of objects.
			string text = "{ \"flags\": {\"hard_currency_awarded\": 25, \"is_subscribed\": false},\n" +
				" \"server_time\": \"2015-06-01 10:00:00\", \"big\": 12345678901, \"ratio\": 0.5, \"none\": null,\n" +
				" \"notifications\": [ {\"id\": 7, \"type\": \"gift\", \"message\": \"Hi \\\"you\\\"\\n\"} ] }";
			var dict = (Dictionary<string, object>)Json.Deserialize(text);
			var flags = (Dictionary<string, object>)dict["flags"];
			// Whole numbers that fit return as int, larger ones as long, and decimals as double.
			Assert.Equal(25, (int)flags["hard_currency_awarded"]);
			Assert.False((bool)flags["is_subscribed"]);
			Assert.Equal("2015-06-01 10:00:00", (string)dict["server_time"]);
			Assert.Equal(12345678901L, (long)dict["big"]);
			Assert.Equal(0.5, (double)dict["ratio"]);
			Assert.Null(dict["none"]);
			var notif = (Dictionary<string, object>)((List<object>)dict["notifications"])[0];
			Assert.Equal(7, (int)notif["id"]);
			Assert.Equal("Hi \"you\"\n", (string)notif["message"]);
		}

		[Fact]
		public void BadTextGivesNull()
		{
			// Malformed or cut-off text is expected to give null, not throw.
			Assert.Null(Json.Deserialize("{\"a\": }"));
			Assert.Null(Json.Deserialize("[1, 2"));
		}

		[Fact]
		public void SerializeWritesWhatDeserializeReads()
		{
			var extras = new Dictionary<string, object> { { "Receipt", "r\"1" }, { "n", 3 }, { "ok", true }, { "list", new List<object> { 1.5, "s" } } };
			string text = Json.Serialize(extras);
			// Serialize writes keys in insertion order, with no whitespace, and escapes the quote
			// inside a string.
			Assert.Equal("{\"Receipt\":\"r\\\"1\",\"n\":3,\"ok\":true,\"list\":[1.5,\"s\"]}", text);
			var back = (Dictionary<string, object>)Json.Deserialize(text);
			Assert.Equal("r\"1", back["Receipt"]);
			Assert.Equal(3, back["n"]);
		}
	}

	/// <summary>A screen that logs the UIBase calls it receives.</summary>
	public class LogScreen : UIBase
	{
		public List<string> log = new List<string>();
		public bool skipShow;
		/// <summary>
		/// Exposes the protected haveFocus to the tests.
		/// </summary>
		public bool Focused => haveFocus;

		public override void Show(Hashtable param)
		{
			// When set, base.Show never runs; AShowThatSkipsTheBaseLeavesTheScreenHidden expects
			// the screen to stay inactive and unfocused.
			if (skipShow) return;
			base.Show(param);
		}
		public override void OnFinishedShow() { log.Add("shown"); }
		public override void OnFinishedHide() { log.Add("hidden"); }
		protected override void OnGainFocus() { log.Add("gain"); }
		protected override void OnLoseFocus() { log.Add("lose"); }
	}

	public class UIMgrTests : TestScene
	{
		LogScreen a, b;
		UIMgr ui;

		public UIMgrTests()
		{
			var boot = new GameObject("GameMgr");
			// GameMgr's object is activated only after screens A and B exist under "UI Root", so
			// the manager starts with both in place.
			boot.SetActive(false);
			boot.AddComponent<GameMgr>();
			var root = new GameObject("UI Root");
			a = AddScreen(root, "A");
			b = AddScreen(root, "B");
			boot.SetActive(true);
			// One frame at 1/30 s is expected to reach the "worldmap" state without exceptions.
			Engine.Frame(1 / 30f);
			Assert.Empty(Engine.Exceptions);
			Assert.Equal("worldmap", State());
			ui = GameMgr.Instance.GetUIMgr();
		}

		static LogScreen AddScreen(GameObject root, string name)
		{
			var go = new GameObject(name);
			go.transform.parent = root.transform;
			// Screens start inactive; ShowUI is expected to activate them.
			go.SetActive(false);
			return go.AddComponent<LogScreen>();
		}

		void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(1 / 30f); }

		[Fact]
		public void ShowTransitionRunsOnUnscaledTime()
		{
			// A time scale of 0 stops scaled time. The show still finishes within 10 frames, which
			// shows the transition uses unscaled time. Buttons stay disabled until it ends.
			Time.timeScale = 0;
			ui.ShowUI("A");
			Assert.True(a.gameObject.activeSelf);
			Assert.True(a.IsShowing());
			Assert.False(a.CanClickButtons());
			Frames(10);
			Assert.False(a.IsShowing());
			Assert.True(a.CanClickButtons());
			Assert.Equal(new[] { "shown" }, a.log);
		}

		[Fact]
		public void HideDeactivatesThenPostsUIHideFinished()
		{
			string finished = null;
			// The listener records data["name"]. The notification is expected only after the hide
			// transition, when the object is already inactive.
			GameMgr.Instance.GetNotifyMgr().AddListener(NotifyType.UIHideFinished, n => finished = (string)n.data["name"]);
			ui.ShowUI("A");
			Frames(10);
			ui.HideUI("A");
			Assert.True(a.IsHiding());
			// A hiding screen no longer counts as active, even before its transition ends.
			Assert.False(ui.IsUIActive("A"));
			Frames(10);
			Assert.False(a.gameObject.activeSelf);
			Assert.Equal(new[] { "shown", "hidden" }, a.log);
			Assert.Equal("A", finished);
		}

		[Fact]
		public void TheScreenBelowLosesFocusAndGainsItBack()
		{
			ui.ShowUI("A");
			Frames(10);
			// Focus moves at once: B gains it as it is shown, and A gets it back when B hides. A
			// logs lose then gain, and B never logs gain.
			ui.ShowUI("B");
			Assert.Same(b, ui.GetFocusUI());
			Assert.False(a.Focused);
			Assert.True(b.Focused);
			Frames(10);
			ui.HideUI("B");
			Assert.Same(a, ui.GetFocusUI());
			Assert.True(a.Focused);
			Assert.Equal(new[] { "shown", "lose", "gain" }, a.log);
			Assert.DoesNotContain("gain", b.log);
		}

		[Fact]
		public void AShowThatSkipsTheBaseLeavesTheScreenHidden()
		{
			a.skipShow = true;
			ui.ShowUI("A");
			Frames(10);
			Assert.False(a.gameObject.activeSelf);
			Assert.False(ui.IsUIActive("A"));
			Assert.Null(ui.GetFocusUI());
		}
	}
}
