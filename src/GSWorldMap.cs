namespace LORVINEX
{
	/// <summary>
	/// "worldmap": the world map screen is shown while in this state.
	/// </summary>
	public class GSWorldMap : GameState
	{
		public override void Enter()
		{
			base.Enter();
			GetUIMgr().ShowUI("UIWorldMap");
		}

		public override void Exit()
		{
			GetUIMgr().HideUI("UIWorldMap");
			base.Exit();
		}
	}
}
