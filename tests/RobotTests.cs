using System.Collections;
using System.IO;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Robot fights ("prerobot" → "robot"), through the boot scene the host builds and its commands.</summary>
	public class RobotTests : FrameworkTestBase
	{
		static UserDataMgr Udm => GameMgr.GetUDM();
		static string State() => GameMgr.Instance.GetGameStateMgr().GetCurrentStateName();
		static string Run(string cmd) => Commands.Run(cmd);

		/// <summary>The text of a label under the UI root ("UIRobotHUD/KaijuHP").</summary>
		static string Label(string path) => Commands.FindPath("UI Root/" + path).GetComponent<UILabel>().text;

		/// <summary>
		/// Boots on saved data at robot level `level`, then continues from the vehicle summary (shown
		/// as the run shows it after the vehicle section) into the fight.
		/// </summary>
		void Fight(int level, string saved = "")
		{
			Directory.CreateDirectory(dataDir);
			File.WriteAllText(Path.Combine(dataDir, "userdata.json"), "{\"TutorialMapDone\":1,\"RobotCurrentLevel\":" + level + saved + "}");
			Scene.Build();
			Run("frames 30");
			Hashtable win = new Hashtable();
			win.Add("iswin", true);
			GameMgr.Instance.GetUIMgr().ShowUI("UIVehicleSummary", win);
			Run("frames 10");
			Assert.Equal("click UI Root/UIVehicleSummary/OnContinue", Run("click UI Root/UIVehicleSummary/OnContinue"));
			Assert.Equal("robot", State());
		}

		/// <summary>Runs frames until the label at path reads text (at most n frames).</summary>
		static void FramesUntil(string path, string text, int n = 600)
		{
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
			Assert.Contains("show UIRobotHUD: PlayerHP=\"ROBO-V 100/100\" KaijuHP=\"Sandworm 90/90\" KaijuAttack=\"-\" Attack1=\"1 _AttackSPunch1 cooldown\" Attack2=\"2 _AttackRocket1 cooldown\"", shown);
			Assert.Equal("sandworm_theme", GameObject.Find("BGMusicSource").GetComponent<AudioSource>().clip.name);
			Assert.True(Commands.FindPath("GameMgr/RobotWorld").activeSelf);
			FramesUntil("UIRobotHUD/Attack1", "1 _AttackSPunch1 ready");
			Assert.Equal("-", Label("UIRobotHUD/KaijuAttack"));
			FramesUntil("UIRobotHUD/KaijuAttack", "kaiju attacks: _AttackRocket1");
			Assert.Empty(Engine.Exceptions);
		}
	}
}
