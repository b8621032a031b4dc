/*
 * Runs a store screen with up to five tab panels. Start puts the assigned panels into tabSet and
 * opens the character tab. Each tab click handler is ignored until OnFinishedShow sets started. A
 * click activates only the chosen panel and sets the title label to match.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	public class UIStoreChar_old : UIBase
	{
		public UIPanel tabChar;
		public UIPanel tabWeapon;
		public UIPanel tabPower;
		public UIPanel tabVehicle;
		public UIPanel tabItem;

		public UILabel titleLabel;
		public UIToggle toggleDefault;
		public string titleChar;
		public string titleWeapon;
		public string titlePower;
		public string titleVehicle;
		public string titleItem;

        private bool started = false;
		
		/// <summary>
		/// Filled in Start, in fixed order; panels left unassigned in the inspector are never
		/// added.
		/// </summary>
		private List<UIPanel> tabSet = new List<UIPanel>();
		
		// Use this for initialization
		public override void Start () 
		{			
			base.Start();
			if(tabChar)
				tabSet.Add(tabChar);
			if(tabWeapon)
				tabSet.Add(tabWeapon);
			if(tabPower)
				tabSet.Add(tabPower);
			if(tabVehicle)
				tabSet.Add(tabVehicle);
			if(tabItem)
				tabSet.Add(tabItem);

			// Called directly, so the character tab opens before started is set.
			ToggleTab(tabChar);			
		}
			
		public override void OnFinishedShow()
		{
			base.OnFinishedShow();
            started = true;
		}
		
		private void SetTitleForTab(UIPanel active)
		{
			if(active == null) return;
			if (titleLabel == null) return;
			// Compared by reference; a panel that matches no field leaves the label text as it
			// was.
			if(active == tabChar) titleLabel.text = titleChar;
			else if(active == tabItem) titleLabel.text = titleItem;
			else if(active == tabVehicle) titleLabel.text = titleVehicle;
			else if(active == tabPower)  titleLabel.text = titlePower;
			else if(active == tabWeapon) titleLabel.text = titleWeapon;
			Util.Log("set title " + active.gameObject.name);
		}
		
		private void ToggleTab(UIPanel active)
		{
            SetTitleForTab(active);
		    foreach(UIPanel tab in tabSet)
		    {
			    if(tab == null)
				    continue;
                if(tab.gameObject == null)
                    continue;
				
			    // Passing null skips the title but still runs this loop, which deactivates every
			    // panel.
			    bool isActive = tab == active;
                NGUITools.SetActive(tab.gameObject, isActive);			
            }
        }
        
        public void OnRestorePurchase()
        {

        }
        
        public void OnTabChar()
        {
            // Clicks before the first OnFinishedShow are dropped; started is never reset
            // afterwards.
            if(started)
            {
                ToggleTab(tabChar);
            }
        }

        public void OnTabWeapon()
        {
            if(started)
            {
                ToggleTab(tabWeapon);
            }
        }

        public void OnTabPower()
        {
            if(started)
            {
                ToggleTab(tabPower);
            }
        }

        public void OnTabVehicle()
        {
            if(started)
            {
                ToggleTab(tabVehicle);
            }
        }

        public void OnTabItem()
        {
            if(started)
            {
                ToggleTab(tabItem);
            }
        }
    }
}
