namespace LORVINEX
{
	/// <summary>
	/// Pop-up for gems the platform awards: adds them to TotalGems and shows how many.
	/// </summary>
	public class UIGemReward : UIBase
	{
		public UILabel label;

		public void awardGems(int gems)
		{
			GameMgr.GetUDM().AddInt("TotalGems", gems, false);
			if(label != null)
				label.text = "+" + gems + " gems";
			Show(null);
		}
	}
}
