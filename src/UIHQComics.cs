using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// The comics: each DataComicBtn gets the comic at its index, titled, and unlocked once the
	/// player's level reaches the comic's. A click on an unlocked one posts ComicSelected, and the
	/// screen names the comic chosen.
	/// </summary>
	public class UIHQComics : UIBase
	{
		public DataComics comics;
		public DataComicBtn[] buttons = new DataComicBtn[0];
		public UILabel selectedLabel;

		void OnEnable()
		{
			if (GetNotifyMgr() != null)
				GetNotifyMgr().AddListener(NotifyType.ComicSelected, OnComicSelected);
		}

		void OnDisable()
		{
			if (GetNotifyMgr() != null)
				GetNotifyMgr().RemoveListener(NotifyType.ComicSelected, OnComicSelected);
		}

		public override void Show(Hashtable param)
		{
			base.Show(param);
			int level = GetUserDataMgr().GetInt("PlayerLevel", 0);
			for (int i = 0; i < buttons.Length; i++)
			{
				DataComics.Info info = comics != null && i < comics.itemSet.Count ? comics.itemSet[i] : null;
				buttons[i].info = info;
				buttons[i].SetLock(info != null && level >= info.playerLevel);
				Util.SetUILabel(buttons[i].gameObject, "Title", info != null ? info.GetLocName() : string.Empty);
			}
			if (selectedLabel != null)
				selectedLabel.text = string.Empty;
		}

		private void OnComicSelected(Notify n)
		{
			DataComicBtn btn = n.sender as DataComicBtn;
			if (btn != null && btn.info != null && selectedLabel != null)
				selectedLabel.text = btn.info.GetLocName();
		}
	}
}
