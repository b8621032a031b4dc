using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The prizes: loads DataPrize (its defaults and prizes.dat) and lists the name of each prize
	/// whose code the screen is set to show.
	/// </summary>
	public class UIPrizeList : UIBase
	{
		public string[] codes = new string[0];
		public UILabel list;

		public override void Show(Hashtable param)
		{
			base.Show(param);
			DataPrize.Load();
			string text = string.Empty;
			foreach (string code in codes)
			{
				InfoPrize prize = DataPrize.GetByCode(code);
				if (prize != null)
					text += (text.Length > 0 ? ", " : string.Empty) + prize.name;
			}
			if (list != null)
				list.text = text;
		}
	}
}
