using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One use of a robot attack, added to the fighter by RobotAttack.PreAttack. It waits out the
	/// tell delay, takes its input (GetInput), and once attacking plays "&lt;anim&gt;Action" (dashing
	/// by moveDelta when the attack dashes forward); when that is over it is tracked and done.
	/// Done posts RobotAttackDone {"behaviour": this} and removes the component; the subclasses
	/// that hit apply it first, through PostFighterHit.
	/// </summary>
	public class RobotAttackBehaviour : ALTBehaviour
	{
		public GameObject goTarget;
		public Vector3 targetPos;
		public Vector3 startPos;
		public Vector3 moveDelta;
		public bool isPlayer;
		public InfoRobotAttack infoAttack;
		public InfoRobotMultiplier infoMult;
		public InfoClip clipOverride;
		public int damage;
		public int heal;
		public float tellDelay;

		protected bool isAttacking;
		/// <summary>Where the damage and heal ranges are read (the bazooka's charge).</summary>
		protected float rangeFactor = 1f;

		private float tellLeft;
		private bool inputTaken;
		private bool acting;
		private bool done;

		void Start()
		{
			tellLeft = tellDelay;
			if (tellDelay > 0)
			{
				GetAudioMgr().PlaySFX(infoAttack.clipTell);
			}
		}

		void Update()
		{
			if (done)
			{
				return;
			}
			if (tellLeft > 0)
			{
				tellLeft -= Time.deltaTime;
				return;
			}
			if (!inputTaken)
			{
				inputTaken = true;
				GetInput();
			}
			if (!isAttacking)
			{
				return;
			}
			if (!acting)
			{
				acting = true;
				if (infoAttack.dashForward)
				{
					transform.position = startPos + moveDelta;
				}
				Util.SetAnimation(gameObject, GetAnimationName() + "Action", string.Empty, true);
				GetAudioMgr().PlaySFX(clipOverride != null && clipOverride.clip != null ? clipOverride : infoAttack.clipAttack);
				return;
			}
			if (IsWaiting())
			{
				return;
			}
			isAttacking = false;
			TrackAttack();
			OnDone();
		}

		/// <summary>Starts the attack once the tell is over.</summary>
		public virtual void NotifyStartAttack()
		{
			isAttacking = true;
		}

		/// <summary>Called once the tell is over; plain attacks take no input.</summary>
		public virtual void GetInput()
		{
		}

		public virtual bool IsWaiting()
		{
			return Util.IsAnimationPlaying(gameObject, GetAnimationName() + "Action");
		}

		public virtual void TrackAttack() { }

		public virtual void OnDone()
		{
			Finish();
		}

		/// <summary>Ends the attack at once, without its hit.</summary>
		public virtual void Interrupt()
		{
			isAttacking = false;
			Finish();
		}

		private void Finish()
		{
			if (done)
			{
				return;
			}
			done = true;
			if (acting && infoAttack.dashForward)
			{
				transform.position = startPos;
			}
			Hashtable data = new Hashtable();
			data.Add("behaviour", this);
			GetNotifyMgr().PostNotify(NotifyType.RobotAttackDone, this, data);
			Destroy(this);
		}

		protected void PauseGame()
		{
			GetNotifyMgr().PostNotify(NotifyType.PauseGame, this);
		}

		protected void UnpauseGame()
		{
			GetNotifyMgr().PostNotify(NotifyType.UnpauseGame, this);
		}

		protected string GetAnimationName()
		{
			return infoAttack.animName;
		}

		protected string GetTarget()
		{
			return goTarget != null ? goTarget.name : string.Empty;
		}

		/// <summary>
		/// The damage; an attack with damage ranges takes the range holding rangeFactor, times the
		/// damage multiplier (truncated).
		/// </summary>
		protected int ComputeFinalDamage()
		{
			return ComputeFinal(damage, infoAttack.infoDamageRange, infoMult.multDamage);
		}

		/// <summary>The heal, from the heal ranges the same way.</summary>
		protected int ComputeFinalHeal()
		{
			return ComputeFinal(heal, infoAttack.infoHealRange, infoMult.multHeal);
		}

		int ComputeFinal(int value, List<InfoDamageRange> ranges, float mult)
		{
			if (ranges == null || ranges.Count == 0)
			{
				return value;
			}
			return (int)(infoAttack.GetRangeValue(ranges, rangeFactor) * mult);
		}

		/// <summary>User property "lastattack": the attack's name.</summary>
		protected void UpdateUsageProperty()
		{
			Analytics.AddUserProperty("lastattack", infoAttack.name);
			Analytics.UpdateUserProperties();
		}

		/// <summary>Hands the final damage (to the other fighter) and heal (to this one) to the fight.</summary>
		protected void PostFighterHit()
		{
			GSRobot fight = GetGameStateMgr().GetCurrentState() as GSRobot;
			if (fight != null)
			{
				fight.OnFighterHit(isPlayer, ComputeFinalDamage(), ComputeFinalHeal(), infoAttack.interrupt);
			}
		}
	}
}
