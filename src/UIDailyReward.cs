using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Shows the streak day ("days" = the days already rewarded) and that day's prize from
	/// DataConstants.prizes (past the last slot, the last one). Claiming adds the prize and
	/// marks the day given.
	/// </summary>
	public class UIDailyReward : UIBase
	{
		public UILabel dayLabel;
		public UILabel prizeLabel;

		private PrizeData prize;

		public override void Show(Hashtable param)
		{
			int days = param != null && param.ContainsKey("days") ? (int)param["days"] : 0;
			DataConstants dc = GameMgr.Instance.GetDataConstants();
			prize = dc != null && dc.prizes != null && dc.prizes.Length > 0 ? dc.prizes[System.Math.Min(days, dc.prizes.Length - 1)] : null;
			dayLabel.text = "Day " + (days + 1);
			prizeLabel.text = prize != null ? prize.amount + " " + prize.type : string.Empty;
			base.Show(param);
		}

		public void OnClaim()
		{
			if (!CanClickButtons())
				return;
			if (prize != null && prize.type == PrizeType.Coins)
				GetUserDataMgr().AddInt("TotalCoins", prize.amount, false);
			else if (prize != null && prize.type == PrizeType.Gems)
				GetUserDataMgr().AddInt("TotalGems", prize.amount, false);
			prize = null;
			GameMgr.Instance.GetDailyReward().Given();
			Hide();
		}
	}
}
