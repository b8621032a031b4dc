using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The kaiju prompt a world map city opens: "mode" fight (an open city) or locked, and the city's
	/// "datarobotfight". Fight sets the run's kaiju target and starts the kaiju run the world map
	/// has set up.
	/// </summary>
	public class UIKaijuSelect : UIBase
	{
		public UILabel label;

		private KaijuSelectMode mode;
		private DataRobotFight fight;

		public override void Show(Hashtable param)
		{
			base.Show(param);
			mode = param != null && param["mode"] is KaijuSelectMode ? (KaijuSelectMode)param["mode"] : KaijuSelectMode.locked;
			fight = param != null ? param["datarobotfight"] as DataRobotFight : null;
			if (label != null)
			{
				label.text = (fight != null ? fight.kaijuName + " " : string.Empty) + (mode == KaijuSelectMode.fight ? "FIGHT" : "LOCKED");
			}
		}

		public void OnFightBtn()
		{
			if (mode != KaijuSelectMode.fight || fight == null)
			{
				return;
			}
			GetUserDataMgr().SetString("CurrentKaijuTarget", fight.kaijuName);
			Hide();
			GetGameStateMgr().SetState("prerun");
		}
	}
}
