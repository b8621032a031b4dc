using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Base of every screen. Show activates the screen and starts its show transition; Hide starts
	/// the hide transition, after which the screen is deactivated. Transitions run on unscaled time,
	/// advanced by UIMgr, so they finish while the game is paused. A subclass that returns from
	/// Show without calling the base leaves the screen hidden.
	/// </summary>
	public class UIBase : ALTBehaviour
	{
		/// <summary>
		/// Length of the show and hide transitions, in unscaled seconds.
		/// </summary>
		private const float TRANSITION_TIME = 0.2f;

		/// <summary>
		/// True while this screen is the top of UIMgr's focus stack; UIMgr sets it.
		/// </summary>
		protected bool haveFocus;

		private bool showing;
		private bool hiding;
		private float transitionLeft;

		public virtual void Start(){}

		public virtual void Show(Hashtable param)
		{
			showing = true;
			hiding = false;
			transitionLeft = TRANSITION_TIME;
			gameObject.SetActive(true);
			UIMgr uimgr = GetUIMgr();
			if(uimgr != null)
				uimgr.OnUIShow(this);
		}

		/// <summary>
		/// Does nothing on a screen that is inactive or already hiding.
		/// </summary>
		public virtual void Hide()
		{
			if(hiding || !gameObject.activeSelf)
				return;
			showing = false;
			hiding = true;
			transitionLeft = TRANSITION_TIME;
			UIMgr uimgr = GetUIMgr();
			if(uimgr != null)
				uimgr.OnUIHide(this);
		}

		public virtual void OnFinishedShow(){}

		public virtual void OnFinishedHide(){}

		protected virtual void OnGainFocus(){}

		protected virtual void OnLoseFocus(){}

		public virtual void OnCoinsStore()
		{
			UIMgr uimgr = GetUIMgr();
			if(uimgr != null)
				uimgr.ShowUI("UIStoreCoins");
		}

		public virtual void OnAltitudeBar(){}

		public void OnCancel()
		{
			Hide();
		}

		public bool IsShowing()
		{
			return showing;
		}

		public bool IsHiding()
		{
			return hiding;
		}

		public bool CanClickButtons()
		{
			return gameObject.activeInHierarchy && !showing && !hiding;
		}

		/// <summary>
		/// Active and not being hidden.
		/// </summary>
		internal bool IsVisible()
		{
			return gameObject.activeSelf && !hiding;
		}

		/// <summary>
		/// Sets haveFocus; with notify, a change also runs OnGainFocus or OnLoseFocus.
		/// </summary>
		internal void SetFocus(bool focus, bool notify)
		{
			if(haveFocus == focus)
				return;
			haveFocus = focus;
			if(!notify)
				return;
			if(focus)
				OnGainFocus();
			else
				OnLoseFocus();
		}

		/// <summary>
		/// Advances the running transition; returns false once there is none left.
		/// </summary>
		internal bool UpdateTransition(float dt)
		{
			if(!showing && !hiding)
				return false;
			transitionLeft -= dt;
			if(transitionLeft > 0)
				return true;

			if(showing)
			{
				showing = false;
				OnFinishedShow();
			}
			else
			{
				hiding = false;
				OnFinishedHide();
				if(!showing)
					gameObject.SetActive(false);
				NotifyMgr nm = GetNotifyMgr();
				if(nm != null)
				{
					Hashtable data = new Hashtable();
					data.Add("name", gameObject.name);
					nm.PostNotify(NotifyType.UIHideFinished, this, data);
				}
			}
			return showing || hiding;
		}
	}
}
