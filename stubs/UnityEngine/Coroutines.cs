// Stand-in for the Unity engine: yield instructions, coroutines and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone => done;
		public float progress => done ? 1f : 0f;
	}

	/// <summary>A running coroutine; yield it to wait for its end.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Child, Poll }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal Wait wait;
		internal float until;
		internal int yieldFrame;
		internal object polled;
		internal Coroutine waiter;
	}
}
