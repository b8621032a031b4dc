namespace LORVINEX
{
	/// <summary>
	/// "prerun": prepares a run before "run".
	/// </summary>
	public class GSPreRun : GameState
	{
	}
}
