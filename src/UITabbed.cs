using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A screen with tabs: one tab per widget group in tabGroups (set in the inspector), of which
	/// only the current tab's group is active. Tabs are set up on every show, before the base Show.
	/// </summary>
	public class UITabbed : UIBase
	{
		public class TabData
		{
			public UIWidget group;
		}

		/// <summary>
		/// The tabs' groups, in tab order; the first is the opening tab.
		/// </summary>
		public UIWidget[] tabGroups;

		/// <summary>
		/// The tabs' buttons, in the order of tabGroups; each calls OnTabBtn.
		/// </summary>
		public UIButton[] tabButtons;

		protected List<TabData> tabs = new List<TabData>();
		protected TabData currTab;
		protected TabData prevTab;

		public override void Show(Hashtable param)
		{
			SetupTabs();
			base.Show(param);
		}

		/// <summary>
		/// By default the screen opens on the tab it was left on.
		/// </summary>
		protected virtual void SetupTabs()
		{
			SetupTabs(true);
		}

		/// <summary>
		/// Builds the tabs from tabGroups once, picks the current tab (the first one unless
		/// keepCurrent and there is one already), and activates only its group.
		/// </summary>
		protected void SetupTabs(bool keepCurrent)
		{
			if(tabs.Count == 0 && tabGroups != null)
			{
				foreach(UIWidget group in tabGroups)
				{
					TabData td = new TabData();
					td.group = group;
					tabs.Add(td);
				}
			}

			prevTab = null;
			if(!keepCurrent || currTab == null)
				currTab = tabs.Count > 0 ? tabs[0] : null;

			foreach(TabData td in tabs)
				ToggleTab(td, td == currTab);
		}

		protected void ToggleTab(TabData td, bool active)
		{
			if(td == null || td.group == null)
				return;
			NGUITools.SetActive(td.group.gameObject, active);
		}

		/// <summary>
		/// A tab button's click: the clicked button's tab becomes the current one, its group alone
		/// active, then OnTabChanged.
		/// </summary>
		public void OnTabBtn()
		{
			int i = tabButtons != null ? System.Array.IndexOf(tabButtons, UIButton.current) : -1;
			if(i < 0 || i >= tabs.Count || tabs[i] == currTab)
				return;
			prevTab = currTab;
			currTab = tabs[i];
			ToggleTab(prevTab, false);
			ToggleTab(currTab, true);
			OnTabChanged();
		}

		public virtual void OnTabChanged(){}
	}
}
