using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test gets an empty engine and its own persistent-data folder; the helpers drive the boot scene
	/// the host builds through the host's commands.
	/// </summary>
	public abstract class TestScene : IDisposable
	{
		readonly string oldPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
		protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "lorvinex-test-" + Guid.NewGuid().ToString("N"));
		protected readonly List<Notify> posted = new List<Notify>();

		protected TestScene()
		{
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
			Engine.Reset();
			// The start's platform calls go to a port nothing listens on (PlatformTestBase starts a server).
			AltitudePlatformConfig.Instance.stagingDetails.altitudeURL = "http://127.0.0.1:1";
		}

		public virtual void Dispose()
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", oldPath);
			if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
		}

		protected static UserDataMgr Udm => GameMgr.GetUDM();
		protected static string State() => GameMgr.Instance.GetGameStateMgr().GetCurrentStateName();
		protected static string Show() => Commands.Run("show");

		protected static string Focus()
		{
			UIBase ui = GameMgr.Instance != null ? GameMgr.Instance.GetUIMgr().GetFocusUI() : null;
			return ui != null ? ui.name : null;
		}

		/// <summary>Types a command that must not answer with an error.</summary>
		protected static string Run(string command)
		{
			string answer = Commands.Run(command);
			Assert.DoesNotContain("error", answer);
			return answer;
		}

		/// <summary>Clicks the button at path, as the host delivers it.</summary>
		protected static void Click(string path)
		{
			Assert.Equal("click " + path, Commands.Run("click " + path));
		}

		/// <summary>Runs frames until done (at most max).</summary>
		protected static void Until(Func<bool> done, int max = 600)
		{
			for (int i = 0; i < max && !done(); i++)
			{
				Commands.Run("frames 1");
			}
			Assert.True(done());
		}

		/// <summary>Runs frames until the screen has the focus and has finished showing.</summary>
		protected static void Shown(string screen, int max = 600)
		{
			Until(() => Focus() == screen && !GameMgr.Instance.GetUIMgr().GetUI(screen).IsShowing(), max);
		}

		/// <summary>Starts the game on saved data (userdata.json: the map tutorial done, then saved) and runs a second of frames.</summary>
		protected void Boot(string saved = "")
		{
			Directory.CreateDirectory(dataDir);
			File.WriteAllText(Path.Combine(dataDir, "userdata.json"), "{\"TutorialMapDone\":1" + saved + "}");
			Scene.Build();
			Run("frames 30");
		}

		/// <summary>The boot scene on nothing saved, up to the world map, its first-time tutorial marked done.</summary>
		protected static void BootToMap()
		{
			Scene.Build();
			Udm.SetInt("TutorialMapDone", 1);
			Until(() => Focus() == "UIWorldMap", 300);
		}

		/// <summary>Records every notification of the given types in posted.</summary>
		protected void Listen(params NotifyType[] types)
		{
			foreach (NotifyType t in types)
			{
				GameMgr.Instance.GetNotifyMgr().AddListener(t, n => posted.Add(n));
			}
		}

		protected int Count(NotifyType t) => posted.Count(n => n.type == t);

		/// <summary>What a runs to the error log.</summary>
		protected static string CaptureLog(Action a)
		{
			TextWriter old = Console.Error;
			StringWriter sw = new StringWriter();
			Console.SetError(sw);
			try { a(); } finally { Console.SetError(old); }
			return sw.ToString();
		}

		protected static object Private(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
		}
	}
}
