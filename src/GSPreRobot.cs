using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// "prerobot": picks the fight of RobotCurrentLevel (the last two digits of the fight object's
	/// name, as the world map's kaiju button reads them) among GSRobot.GetFights(), then "robot".
	/// With no such fight it goes back to the world map.
	/// </summary>
	public class GSPreRobot : GameState
	{
		public override void Enter()
		{
			base.Enter();
			string level = GameMgr.GetUDM().GetInt("RobotCurrentLevel", 0).ToString("00");
			foreach (DataRobotFight fight in GSRobot.GetFights())
			{
				if (fight.gameObject.name.EndsWith(level))
				{
					((GSRobot)GetGameStateMgr().GetGameState("robot")).SetFight(fight);
					GetGameStateMgr().SetState("robot");
					return;
				}
			}
			Util.LogWarning("GSPreRobot: no fight for robot level " + level);
			GetGameStateMgr().SetState("worldmap");
		}
	}
}
