using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Finds the screens (every UIBase under "UI Root", active or not) by object name, shows and
	/// hides them, drives their transitions, and keeps the focus stack: the screen shown last has
	/// focus; the one below loses it, and gains it back when the top one hides.
	/// </summary>
	public class UIMgr
	{
		private Dictionary<string, UIBase> screens = new Dictionary<string, UIBase>();
		private List<UIBase> focusStack = new List<UIBase>();
		private List<UIBase> moving = new List<UIBase>();

		public void ShowUI(string name)
		{
			ShowUI(name, null);
		}

		public void ShowUI(string name, Hashtable param)
		{
			UIBase ui = GetUI(name);
			if(ui == null)
			{
				Util.LogWarning("UIMgr: no screen named " + name);
				return;
			}
			ui.Show(param);
		}

		public void HideUI(string name)
		{
			UIBase ui = GetUI(name);
			if(ui != null)
				ui.Hide();
		}

		/// <summary>
		/// True while the screen is shown and not being hidden.
		/// </summary>
		public bool IsUIActive(string name)
		{
			UIBase ui = GetUI(name);
			return ui != null && ui.IsVisible();
		}

		/// <summary>
		/// The screen named name; the UI root is searched again when the name is not known yet.
		/// </summary>
		public UIBase GetUI(string name)
		{
			UIBase ui;
			if(screens.TryGetValue(name, out ui) && ui != null)
				return ui;

			GameObject root = GameObject.Find("UI Root");
			if(root == null)
				return null;
			screens.Clear();
			foreach(UIBase found in root.GetComponentsInChildren<UIBase>(true))
				screens[found.gameObject.name] = found;
			screens.TryGetValue(name, out ui);
			return ui;
		}

		public UIBase GetFocusUI()
		{
			focusStack.RemoveAll(ui => ui == null);
			return focusStack.Count > 0 ? focusStack[focusStack.Count - 1] : null;
		}

		/// <summary>
		/// Advances the screens' transitions; GameMgr calls it every frame with unscaled time.
		/// </summary>
		public void Update(float dt)
		{
			foreach(UIBase ui in moving.ToArray())
			{
				if(ui == null || !ui.UpdateTransition(dt))
					moving.Remove(ui);
			}
		}

		internal void OnUIShow(UIBase ui)
		{
			if(!moving.Contains(ui))
				moving.Add(ui);

			UIBase prevTop = GetFocusUI();
			focusStack.Remove(ui);
			focusStack.Add(ui);
			ui.SetFocus(true, false);
			if(prevTop != null && prevTop != ui)
				prevTop.SetFocus(false, true);
		}

		internal void OnUIHide(UIBase ui)
		{
			if(!moving.Contains(ui))
				moving.Add(ui);

			bool wasTop = GetFocusUI() == ui;
			focusStack.Remove(ui);
			ui.SetFocus(false, false);
			UIBase top = GetFocusUI();
			if(wasTop && top != null)
				top.SetFocus(true, true);
		}
	}
}
