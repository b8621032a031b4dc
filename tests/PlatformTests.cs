using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The boot scene on saved data, its platform calls going to a server stand-in started on a free port
	/// (AltitudePlatformConfig points at it before AltitudePlatformMgr wakes), once the start's calls are answered.
	/// </summary>
	public abstract class PlatformTestBase : TestScene
	{
		protected const string Id = "9171234567";
		readonly StringWriter serverText = new StringWriter();
		readonly TextWriter serverLog;
		protected readonly AltitudeServer.Server server;

		protected PlatformTestBase(string minVersion = "1.0", string saved = "")
		{
			// The same synchronized wrapper is given to the server and locked by ServerLog, so a
			// read never interleaves with a write.
			serverLog = TextWriter.Synchronized(serverText);
			// Port 0 lets the server take a free port, read back through server.Port when building
			// the URL.
			server = new AltitudeServer.Server(0, minVersion, 5, serverLog);
			server.Start();
			AltitudePlatformConfig.Instance.stagingDetails.altitudeURL = "http://127.0.0.1:" + server.Port;
			Boot(saved);
			Until(() => !Apm.hasPendingRequests());
		}

		public override void Dispose()
		{
			server.Stop();
			base.Dispose();
		}

		protected static AltitudePlatformMgr Apm => AltitudePlatformMgr.Instance;
		/// <summary>The server's lines so far (the synchronized writer locks on itself).</summary>
		protected string ServerLog { get { lock (serverLog) return serverText.ToString(); } }

		/// <summary>Runs frames until done (at most 30 game seconds; platform calls poll every 3).</summary>
		protected static void Until(Func<bool> done) => Until(done, 900);

		/// <summary>Types the call, then runs frames until its request has been answered.</summary>
		protected static void Call(string method, string arg = Id)
		{
			// A reply starting with "call" means the command parser accepted the method. Waiting
			// on pending requests ties the return to the answer.
			Assert.StartsWith("call", Commands.Run("call GameMgr " + method + " " + arg));
			Until(() => !Apm.hasPendingRequests());
		}

		/// <summary>The server's log line for a request to path (the last one).</summary>
		protected string Served(string path)
		{
			string line = null;
			// line is set inside the predicate, so the match found when Until stops is returned.
			// The leading space makes the path match where it begins in the line.
			Until(() => (line = ServerLog.Split('\n').LastOrDefault(l => l.Contains(" " + path))) != null);
			return line.Trim();
		}
	}

	public class PlatformTests : PlatformTestBase
	{
		[Fact]
		public void TheTokenIsStoredAndLaterCallsCarryItAndTheSession()
		{
			Call("apiCreateUser");
			// apiCreateUser is expected to store the mobile id, a non-empty token and the valid
			// token state.
			Assert.Equal(Id, Udm.GetString("UserMIN", ""));
			string token = Udm.GetString("AccessToken", "");
			Assert.NotEmpty(token);
			Assert.Equal((int)AltitudePlatformMgr.AccessTokenState.AccessTokenValid, Udm.GetInt("AccessTokenState", 0));

			Call("apiSendTermsAndConditions");
			string line = Served("/lantevia/terms");
			// The server log is expected to show the token's first 8 characters and a real
			// session, not "-".
			Assert.Contains("token=" + token.Substring(0, 8), line);
			Assert.DoesNotContain("session=-", line);
			Assert.EndsWith("-> 200", line);
		}

		/// <summary>
		/// Counts every served request under /media/, that is, the icon downloads so far.
		/// </summary>
		int IconDownloads => ServerLog.Split('\n').Count(l => l.Contains("/media/"));

		[Fact]
		public void TheStartDownloadsThePrizeIconsOnceAndACompatibleVersionSendsTheTransactionLog()
		{
			string data = Application.persistentDataPath;
			// The test waits for the last icon, then expects 13 icon files, each downloaded once.
			Until(() => File.Exists(Path.Combine(data, "UI_MB_n9.png")));
			Assert.Equal(13, Directory.GetFiles(data, "UI_MB_*.png").Length);
			Assert.Equal(13, IconDownloads);

			// A second start, with a transaction logged since.
			Transactions.Add(new Transactions.Entry { eventCode = "iap", description = "gems.pack", delta = 10, balance = 10, itemCode = "gem" });
			// Reset and Build start the game again on the same persistent data. Thirty frames give
			// the start time to send the transaction log. The file is expected to be deleted after
			// /log/audit answers 201, with no icon downloaded again and no store URL opened.
			Engine.Reset();
			Scene.Build();
			Commands.Run("frames 30");
			Assert.False(File.Exists(Path.Combine(data, "transactions.log")));
			Assert.EndsWith("-> 201", Served("/log/audit"));
			Assert.Equal(13, IconDownloads);
			Assert.Null(Application.lastOpenedURL);
		}

		[Fact]
		public void NotificationsAreParsedAndMarkingOneReadSyncsIt()
		{
			// CaptureLog collects what the call logged; each notification is expected to appear as
			// its type and message.
			string log = CaptureLog(() => Call("ApiGetNotifications"));
			Assert.Contains("Message, Welcome to Lorvinex, " + Id + "!", log);
			Assert.Contains("Gift, A welcome gift of 10 gems.", log);
			Assert.Contains(", gems, ", log);

			// Marking notification 1 read is expected to sync through /player/<Id>/sync/. The next
			// fetch then lists the gift but not the welcome message.
			Apm.ApiReadNotifications(Id, 1);
			Until(() => !Apm.hasPendingRequests());
			Assert.EndsWith("-> 200", Served("/player/" + Id + "/sync/"));
			Assert.Contains("\"success\":true", Apm.lastRequest.response.Text);

			log = CaptureLog(() => Call("ApiGetNotifications"));
			Assert.DoesNotContain("Message, Welcome", log);
			Assert.Contains("Gift, ", log);
		}

		[Fact]
		public void RegistrationCallsGoOutAndVerificationAndSubscriptionAreRefused()
		{
			Call("apiCreateUser");
			string sms = CaptureLog(() => Call("apiSendVerificationSMS"));
			// The log is expected to show the form body sent for the SMS, with the mobile id in
			// it.
			Assert.Contains("sent: game=lorvinex&mobile_id=" + Id + "&game_data=", sms);
			Call("apiCreateUser");
			// After a second registration the status check reports registered, but neither
			// verified nor subscribed.
			Commands.Run("call GameMgr checkRegistrationStatus");
			Assert.True(Apm.userPreviouslyRegistered);
			Assert.False(Apm.userPreviouslyVerified);
			Assert.False(Apm.userPreviouslySubscribed);

			Apm.apiVerifyUser(Id, "1234");
			Until(() => !Apm.hasPendingRequests());
			Assert.Contains("verify_code=1234", Apm.lastRequest.InfoString(true));
			Assert.Equal(400, Apm.lastRequest.response.status);

			Call("apiSubscribeUser");
			Assert.Contains("identifier=" + Id, Apm.lastRequest.InfoString(true));
			Assert.Equal(403, Apm.lastRequest.response.status);
		}

		[Fact]
		public void SyncingBringsTheAwardedGemsThroughTheRewardWindow()
		{
			Call("apiCreateUser");
			Call("SyncPlayerData");
			// The sync is expected to add the 5 awarded gems and show the reward window with "+5
			// gems".
			Assert.Equal(5, Udm.GetInt("TotalGems", 0));
			Assert.Equal("UIGemReward", Focus());
			Assert.Equal("+5 gems", Apm.gemRewardWindow.label.text);
			Assert.EndsWith("-> 200", Served("/game_user"));
		}

		[Fact]
		public void AnUnsubscribedUserHitsTheGateAndTheCheckShowsSubscriptionFailed()
		{
			Call("apiCreateUser");
			Call("CallHeartbeat", "");
			// The heartbeat counts one gate hit and shows the subscription gate. The subscription
			// check then replaces it with the failure screen.
			Assert.Equal(1, Udm.GetInt("LanteviaRegGateHit", 0));
			Assert.Equal("UIGateSubscription_Lantevia", Focus());

			Call("apiCheckSubscription");
			Assert.Equal("UISubscriptionFailed", Focus());
		}

		[Fact]
		public void TheRewardAnswerIsRead()
		{
			Call("apiRetrieveLanteviaReward");
			Assert.False(Apm.isRealPrize);
			// The reply is expected to mark the prize as not real and carry a prize code built
			// around the mobile id.
			Assert.Equal("lorvinex-" + Id + "-1", Apm.prizeCode);
		}

		[Fact]
		public void AReceiptIsRefused()
		{
			// The receipt JSON is passed as a command argument. The server answers 200 but marks
			// the receipt invalid, which IAPTransactionWasValid reflects.
			Call("apiVerifyReceipt", "{\\\"json\\\":\\\"{}\\\",\\\"signature\\\":\\\"sig\\\"}");
			Assert.EndsWith("-> 200", Served("/iap/purchase/verify/"));
			Assert.Contains("\"is_valid\":false", Apm.lastRequest.response.Text);
			Assert.False(Apm.IAPTransactionWasValid());
		}

		[Fact]
		public void ASessionRequestWithoutAnAnswerEndsTheCallWaitingForIt()
		{
			server.Stop();
			// With the server stopped no session arrives. The call is expected to give up and log
			// that it has no valid session id.
			Assert.Contains("unable to get valid session id", CaptureLog(() => Call("apiSendTermsAndConditions")));
		}

		[Fact]
		public void AVersionAnswerWithoutTheCompatibilityFieldKeepsTheGameRunning()
		{
			// An empty token makes the version check answer 401. Without the compatibility field
			// the game neither opens the store nor quits.
			Udm.SetString("AccessToken", "");
			Call("ApiCheckVersion", "");
			Assert.Equal(401, Apm.lastRequest.response.status);
			Assert.Null(Application.lastOpenedURL);
			Assert.False(Application.quitRequested);
		}

		[Fact]
		public void TheConsoleShowsWhatTheCallsLogged()
		{
			Call("apiCreateUser");
			Commands.Run("call GameMgr showConsole");
			// Ten frames let the console finish showing; its text is expected to hold lines logged
			// by apiCreateUser.
			Commands.Run("frames 10");
			Assert.Equal("UIConsoleWindow", Focus());
			string shown = Show();
			Assert.Contains("Access Token retrieved", shown);
			Assert.Contains("connecting to: /lantevia/register", shown);
		}
	}

	public class PlatformOldVersionTests : PlatformTestBase
	{
		public PlatformOldVersionTests() : base("99.0") { }

		[Fact]
		public void AnIncompatibleVersionOpensTheStoreAndQuitsAtTheStart()
		{
			Assert.StartsWith("market://details?id=", Application.lastOpenedURL);
			Assert.True(Application.quitRequested);
		}
	}

	public class PlatformGateTests : PlatformTestBase
	{
		/// <summary>
		/// The saved string starts with a comma, as extra fields for Boot: level 4, with the store
		/// tutorial done.
		/// </summary>
		public PlatformGateTests() : base("1.0", ",\"PlayerLevel\":4,\"TutorialStoreDone\":1") { }

		[Fact]
		public void AtLevel4TheMapsHeartbeatShowsAnUnsubscribedPlayerWithoutANumberTheRegistrationGate()
		{
			Assert.EndsWith("-> 200", Served("/game/heartbeat"));
			Assert.Equal(1, Udm.GetInt("LanteviaRegGateHit", 0));
			Assert.Equal("UIGateRegistration_Lantevia", Focus());
		}
	}

	public class PlatformBarTests : TestScene
	{
		/// <summary>A bar state that records its calls; with a scene name it looks for the loaded root each update.</summary>
		class RecordingState : PlatformBarState
		{
			readonly string name;
			readonly List<string> calls;

			public RecordingState(string name, List<string> calls, string scene = "")
			{
				this.name = name;
				this.calls = calls;
				sceneName = scene;
			}

			public override void Enter() { calls.Add("enter " + name); base.Enter(); }
			public override void Exit() { calls.Add("exit " + name); base.Exit(); }

			public override void Update()
			{
				// A repeated update in the same state is recorded once, so the expected list stays
				// short.
				if (calls.Last() != "update " + name)
					calls.Add("update " + name);
				base.Update();
				// A scene state whose root is not yet found calls PostLoadScene on every update
				// until sceneGameObject is set.
				if (sceneName != string.Empty && sceneGameObject == null)
					PostLoadScene();
			}

			public override GameObject GetRootGO() { return sceneGameObject; }
		}

		[Fact]
		public void StatesRunInOrderAndASceneStateFindsItsRoot()
		{
			Scene.Build();
			// Registers a factory for the "LoginBar" scene that makes a root object with that
			// name, tagged "Root".
			Engine.RegisterScene("LoginBar", () => new GameObject("LoginBar") { tag = "Root" });
			Commands.Run("frames 1");
			var calls = new List<string>();
			var bar = new PlatformBarMgr();
			bar.Add("loggedOut", new RecordingState("loggedOut", calls), true);
			bar.Add("loggedIn", new RecordingState("loggedIn", calls, "LoginBar"));

			bar.Update();
			// The first Update enters and updates loggedOut, but the mode still reads Null.
			Assert.Equal(PlatformBarMode.Null, bar.GetCurrentMode());
			bar.SetState("loggedIn");
			// Five frames with bar updates give the scene time to load and the state time to find
			// its root.
			for (int i = 0; i < 5; i++)
			{
				Commands.Run("frames 1");
				bar.Update();
			}
			Assert.Equal(PlatformBarMode.LoggedIn, bar.GetCurrentMode());
			GameObject root = bar.GetCurrentState().GetRootGO();
			Assert.NotNull(root);
			Assert.Equal("LoginBar", root.name);

			bar.SetState("loggedOut");
			Commands.Run("frames 1");
			// Leaving loggedIn is expected to destroy its root by the next frame. The comparison
			// with null uses Unity's == for destroyed objects. The call list shows each exit
			// before the next enter.
			Assert.True(root == null);
			Assert.Equal(new[] { "enter loggedOut", "update loggedOut", "exit loggedOut", "enter loggedIn", "update loggedIn", "exit loggedIn", "enter loggedOut" }, calls);
		}
	}
}
