// The runner sprite's animation controller, as the art would set it up: a state that has played to
// its end goes on to the next one (Death to Dead, Revive to Pose), as Unity's transitions with an
// exit time would.
using UnityEngine;

namespace LorvinexHost
{
	public class AnimationChain : MonoBehaviour
	{
		public string[] from = { "Death", "Revive" };
		public string[] to = { "Dead", "Pose" };

		void Update()
		{
			Animator animator = GetComponent<Animator>();
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			for (int i = 0; i < from.Length; i++)
			{
				if (info.IsName(from[i]) && info.normalizedTime >= 1f)
				{
					animator.Play(to[i]);
				}
			}
		}
	}
}
