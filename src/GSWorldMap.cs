namespace LORVINEX
{
	/// <summary>
	/// "worldmap": the world map screen is shown while in this state; each entry checks whether the
	/// player must meet the registration or subscription gate.
	/// </summary>
	public class GSWorldMap : GameState
	{
		public override void Enter()
		{
			base.Enter();
			GetUIMgr().ShowUI("UIWorldMap");
			UIWorldMap map = GetUIMgr().GetUI("UIWorldMap") as UIWorldMap;
			if (map != null)
			{
				map.CheckShowRegistration();
			}
		}

		public override void Exit()
		{
			GetUIMgr().HideUI("UIWorldMap");
			base.Exit();
		}
	}
}
