using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Plays the tutorials listed in Resources/Tutorials.json, one at a time. Each step is shown in
	/// the UITutorial screen; the next step follows once that screen has hidden. A finished
	/// tutorial sets its doneKey to 1 in user data and posts its notify, if it names one. A
	/// tutorial started while another runs waits its turn.
	/// </summary>
	public class TutorialMgr
	{
		[Serializable]
		public class Tutorial
		{
			public string name;
			public string doneKey;
			public string notify;
			public InfoTutorialStep[] steps;
		}

		public class TutorialList : ScriptableObject
		{
			public Tutorial[] tutorials;
		}

		private const string UI_NAME = "UITutorial";

		public string currentTutorialName = string.Empty;

		private TutorialList data;
		private Tutorial current;
		private int step;
		private bool paused;
		private bool listening;
		private Queue<KeyValuePair<string, bool>> pending = new Queue<KeyValuePair<string, bool>>();

		public bool TutorialEnabled(string name)
		{
			Tutorial t = Find(name);
			return t != null && t.steps != null && t.steps.Length > 0;
		}

		public void StartTutorial(string name)
		{
			StartTutorial(name, false);
		}

		/// <summary>
		/// With pause set, the game is paused (PauseGame) while the tutorial shows and unpaused at
		/// its end.
		/// </summary>
		public void StartTutorial(string name, bool pause)
		{
			if (!TutorialEnabled(name))
			{
				Util.LogWarning("TutorialMgr: no tutorial named " + name);
				return;
			}
			if (current != null)
			{
				if (name != currentTutorialName)
				{
					pending.Enqueue(new KeyValuePair<string, bool>(name, pause));
				}
				return;
			}

			current = Find(name);
			currentTutorialName = name;
			step = 0;
			paused = pause;

			NotifyMgr nm = GameMgr.Instance.GetNotifyMgr();
			if (nm != null)
			{
				if (!listening)
				{
					nm.AddListener(NotifyType.UIHideFinished, OnUIHideFinished);
					listening = true;
				}
				if (paused)
				{
					nm.PostNotify(NotifyType.PauseGame, this);
				}
			}
			ShowStep();
		}

		private Tutorial Find(string name)
		{
			if (data == null)
			{
				data = Resources.Load<TutorialList>("Tutorials");
			}
			if (data == null || data.tutorials == null)
			{
				return null;
			}
			foreach (Tutorial t in data.tutorials)
			{
				if (t != null && t.name == name)
				{
					return t;
				}
			}
			return null;
		}

		private void ShowStep()
		{
			Hashtable param = new Hashtable();
			param.Add("tutorial", current.steps[step]);
			GameMgr.Instance.GetUIMgr().ShowUI(UI_NAME, param);
		}

		private void OnUIHideFinished(Notify n)
		{
			if (current == null || n.data == null || (n.data["name"] as string) != UI_NAME)
			{
				return;
			}

			step++;
			if (step < current.steps.Length)
			{
				ShowStep();
				return;
			}

			Tutorial done = current;
			current = null;
			currentTutorialName = string.Empty;
			if (!string.IsNullOrEmpty(done.doneKey))
			{
				GameMgr.GetUDM().SetInt(done.doneKey, 1);
			}

			NotifyMgr nm = GameMgr.Instance.GetNotifyMgr();
			NotifyType type;
			if (paused)
			{
				nm.PostNotify(NotifyType.UnpauseGame, this);
			}
			if (Enum.TryParse(done.notify, out type))
			{
				nm.PostNotify(type, this);
			}

			if (pending.Count > 0)
			{
				KeyValuePair<string, bool> next = pending.Dequeue();
				StartTutorial(next.Key, next.Value);
			}
		}
	}
}
