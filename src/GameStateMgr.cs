using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The game state machine, keyed by state name: every FSM state routes its three callbacks
	/// to the matching GameState by the FSM's current name.
	/// </summary>
	public class GameStateMgr
	{
		private FSM fsm = new FSM();
		private Dictionary<string, GameState> states = new Dictionary<string, GameState>();
		private float totalPlayingTime;
		private float levelUpTime;
		private int lastLevel = -1;

		public void Add(string name, GameState state)
		{
			states.Add(name, state);
			fsm.AddState(name,
			             new FSMStateEventDg(this.StateEnter),
			             new FSMStateEventDg(this.StateUpdate),
			             new FSMStateEventDg(this.StateExit));
		}

		public void SetState(string name)
		{
			fsm.SetState(name, false);
		}

		/// <summary>
		/// Updates the current state and the playing time (scaled time, while the state is
		/// playing); a change of PlayerLevel marks a level-up.
		/// </summary>
		public void Update()
		{
			GameState state = GetCurrentState();
			if(state != null && state.IsPlaying())
				totalPlayingTime += Time.deltaTime;

			UserDataMgr udm = GameMgr.GetUDM();
			int level = udm != null ? udm.GetPlayerLevel() : 0;
			if(lastLevel >= 0 && level != lastLevel)
				levelUpTime = totalPlayingTime;
			lastLevel = level;

			fsm.Update();
		}

		private void StateEnter()
		{
			GameState state;
			if(states.TryGetValue(fsm.GetCurrentState(), out state))
				state.Enter();
		}

		private void StateUpdate()
		{
			GameState state;
			if(states.TryGetValue(fsm.GetCurrentState(), out state))
				state.Update();
		}

		private void StateExit()
		{
			GameState state;
			if(states.TryGetValue(fsm.GetCurrentState(), out state))
				state.Exit();
		}

		public GameState GetGameState(string name)
		{
			GameState state;
			if(states.TryGetValue(name, out state))
				return state;
			return null;
		}

		public GameState GetCurrentState()
		{
			return GetGameState(fsm.GetCurrentState());
		}

		public string GetCurrentStateName()
		{
			return fsm.GetCurrentState();
		}

		public float GetTotalPlayingTime()
		{
			return totalPlayingTime;
		}

		public float GetTimeSinceLevelUp()
		{
			return totalPlayingTime - levelUpTime;
		}
	}
}
