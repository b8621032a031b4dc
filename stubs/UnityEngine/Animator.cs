// Stand-in for the Unity engine: Animator (parameters kept; a played state lasts a fixed 0.5 s).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => state == name;
	}

	public class Animator : Behaviour
	{
		internal const float StateLength = 0.5f;
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		string state = "";
		float stateTime;

		public float speed { get; set; } = 1f;

		internal override void ResetForCopy(GameObject owner)
		{
			base.ResetForCopy(owner);
			parameters = new Dictionary<string, object>(parameters);
		}

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;

		/// <summary>Starts the named state from its beginning; its normalizedTime grows 0 → 1 over 0.5 s (times speed).</summary>
		public void Play(string stateName) { state = stateName; stateTime = 0; }

		/// <summary>No state (IsName always false) while the animator is disabled or its object inactive.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => isEnabledFlag && gameObject.activeInHierarchy ?
			new AnimatorStateInfo { state = state, normalizedTime = stateTime / StateLength } : default;

		internal void Advance(float dt) { if (isEnabledFlag && gameObject.activeInHierarchy) stateTime += dt * speed; }
	}
}
