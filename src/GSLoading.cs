namespace LORVINEX
{
	/// <summary>
	/// "loading": entered at the start and after a user-data reset; goes on to the world map.
	/// </summary>
	public class GSLoading : GameState
	{
		public override void Enter()
		{
			base.Enter();
			GetGameStateMgr().SetState("worldmap");
		}
	}
}
