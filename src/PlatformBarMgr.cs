/*
 * Drives the platform bar's states through a generic FSM keyed by state name, with a dictionary
 * that maps each name to its PlatformBarState object. Every state registers the same three
 * callbacks. Each callback looks up the state the FSM reports as current and forwards Enter,
 * Update or Exit to it. Callers register states with Add, call Update each frame, and call
 * SetState to switch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// The platform state machine
	public class PlatformBarMgr
	{
		private FSM fsm = new FSM();
		private Dictionary<string, PlatformBarState> states = new Dictionary<string, PlatformBarState>();
		
		public PlatformBarMgr(){}
		
		public void Add(string name, PlatformBarState state, bool isDefault = false)
		{
			// Dictionary.Add throws on a duplicate name, so each state name can be registered only
			// once.
			states.Add(name, state);
			fsm.AddState(name, 
			             new FSMStateEventDg(this.StateEnter),
			             new FSMStateEventDg(this.StateUpdate),
			             new FSMStateEventDg(this.StateExit),
			             isDefault);
		}
		
		public void SetState(string name)
		{
			fsm.SetState(name, false);
		}
		
		public void Update()
		{
			fsm.Update();
		}
		
		public void StateEnter()
		{
			PlatformBarState state;
			// A current name with no registered object is skipped rather than treated as an error;
			// StateUpdate and StateExit do the same.
			if(!states.TryGetValue(fsm.GetCurrentState(), out state))
				return;
			state.Enter();
		}
		
		public void StateUpdate()
		{
			PlatformBarState state;
			if(!states.TryGetValue(fsm.GetCurrentState(), out state))
				return;
			state.Update();
		}
		
		public void StateExit()
		{
			PlatformBarState state;
			if(!states.TryGetValue(fsm.GetCurrentState(), out state))
				return;
			state.Exit();
		}
		
		public PlatformBarState GetGameState(string name)
		{
			PlatformBarState state;
			if(states.TryGetValue(name, out state))
				return state;
			return null;
		}
		public PlatformBarState GetCurrentState()
		{
			return GetGameState(fsm.GetCurrentState());
		}
		
		public string GetCurrentStateName()
		{
			return fsm.GetCurrentState();
		}

		/// Returns the current mode
		public PlatformBarMode GetCurrentMode()
		{
			string currentState = fsm.GetCurrentState();

			// Only a state named loggedIn, in any letter case, counts as LoggedIn; every other
			// name, including null, gives Null.
			if(string.Compare(currentState, "loggedIn", System.StringComparison.CurrentCultureIgnoreCase) == 0)
				return PlatformBarMode.LoggedIn;
			else
				return PlatformBarMode.Null;
		}

		/// Returns how long have you been in the current state
		public float GetTimeElapsed()
		{
			PlatformBarState state;
			// Returns 0 when the current state has no registered object.
			if(!states.TryGetValue(fsm.GetCurrentState(), out state))
				return 0;
			return state.GetTimeElapsed();
		}
	}
}
