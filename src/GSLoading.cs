using System.Linq;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// "loading": entered at the start and after a user-data reset. Collects the run data sets and
	/// the fights the scene holds ("WorldData/RunData" and "WorldData/Fights"), then goes on to the
	/// world map.
	/// </summary>
	public class GSLoading : GameState
	{
		public override void Enter()
		{
			base.Enter();
			GameObject runs = GameObject.Find("WorldData/RunData");
			GameObject fights = GameObject.Find("WorldData/Fights");
			GSRun.runData = runs != null ? runs.GetComponentsInChildren<DataProcHolder>(true).Select(h => h.gameObject).ToArray() : new GameObject[0];
			GSRobot.fights = fights != null ? fights.GetComponentsInChildren<DataRobotFight>(true) : null;
			GetGameStateMgr().SetState("worldmap");
		}
	}
}
