namespace LORVINEX
{
	/// <summary>
	/// "prerobot": prepares a robot fight before "robot".
	/// </summary>
	public class GSPreRobot : GameState
	{
	}
}
