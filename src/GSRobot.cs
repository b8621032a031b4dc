namespace LORVINEX
{
	/// <summary>
	/// The robot fight game state ("robot"). The fights are kept in fights, filled by the loading
	/// state.
	/// </summary>
	public class GSRobot : GameState
	{
		public static DataRobotFight[] fights;

		public GSRobot() { }

		/// <summary>Never null: empty until the fights are loaded.</summary>
		public static DataRobotFight[] GetFights()
		{
			return fights ?? new DataRobotFight[0];
		}
	}
}
