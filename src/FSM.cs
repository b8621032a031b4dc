using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// State machine over named states. During a state's exit callback the current state is still
	/// the old one; during its enter callback it is already the new one. The default state is
	/// entered by the first Update when no state was set before.
	/// </summary>
	public class FSM
	{
		private class State
		{
			public FSMStateEventDg enter;
			public FSMStateEventDg update;
			public FSMStateEventDg exit;
		}

		private Dictionary<string, State> states = new Dictionary<string, State>();
		private string defaultState;
		private string current = string.Empty;
		private int currentHash = Util.StringToHash(string.Empty);

		public void AddState(string name, FSMStateEventDg enter, FSMStateEventDg update, FSMStateEventDg exit = null, bool isDefault = false)
		{
			State s = new State();
			s.enter = enter;
			s.update = update;
			s.exit = exit;
			states[name] = s;
			if(isDefault)
				defaultState = name;
		}

		/// <summary>
		/// Setting the current state again does nothing unless force is true, which exits and
		/// re-enters it. Unknown names are ignored.
		/// </summary>
		public void SetState(string name, bool force = false)
		{
			State next;
			if(name == null || !states.TryGetValue(name, out next))
			{
				Util.LogWarning("FSM: no state " + name);
				return;
			}
			if(name == current && !force)
				return;

			State prev;
			if(states.TryGetValue(current, out prev) && prev.exit != null)
				prev.exit();

			current = name;
			currentHash = Util.StringToHash(name);
			if(next.enter != null)
				next.enter();
		}

		public void Update()
		{
			if(current.Length == 0 && defaultState != null)
				SetState(defaultState);

			State s;
			if(states.TryGetValue(current, out s) && s.update != null)
				s.update();
		}

		/// <summary>
		/// The current state's name, or an empty string before any state is set.
		/// </summary>
		public string GetCurrentState()
		{
			return current;
		}

		public int GetCurrentStateHash()
		{
			return currentHash;
		}

		public bool IsEmpty()
		{
			return states.Count == 0;
		}
	}
}
