using System.Linq;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// "loading": entered at the start and after a user-data reset. At the start only, checks the
	/// client version and downloads the prize icons. Collects the run data sets and the fights the
	/// scene holds ("WorldData/RunData" and "WorldData/Fights"), then goes on to the world map.
	/// </summary>
	public class GSLoading : GameState
	{
		private bool started;

		public override void Enter()
		{
			base.Enter();
			AltitudePlatformMgr platform = AltitudePlatformMgr.Instance;
			if (!started && platform != null)
			{
				started = true;
				platform.ApiCheckVersion();
				platform.RetrieveAssets();
			}
			GameObject runs = GameObject.Find("WorldData/RunData");
			GameObject fights = GameObject.Find("WorldData/Fights");
			GSRun.runData = runs != null ? runs.GetComponentsInChildren<DataProcHolder>(true).Select(h => h.gameObject).ToArray() : new GameObject[0];
			GSRobot.fights = fights != null ? fights.GetComponentsInChildren<DataRobotFight>(true) : null;
			GetGameStateMgr().SetState("worldmap");
		}
	}
}
