using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One use of a robot attack, added to the fighter by RobotAttack.PreAttack. NotifyStartAttack
	/// starts it; once attacking and no longer waiting on its animation it is tracked and done.
	/// When done it posts RobotAttackDone {"behaviour": this} and removes itself.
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
		/// <summary>Damage multiplier from the charge minigame.</summary>
		protected float rangeFactor = 1f;

		private bool done;

		void Update()
		{
			if (!isAttacking || IsWaiting())
			{
				return;
			}
			isAttacking = false;
			TrackAttack();
			OnDone();
		}

		public virtual void NotifyStartAttack()
		{
			GetInput();
		}

		public virtual void GetInput()
		{
			isAttacking = true;
		}

		public virtual bool IsWaiting()
		{
			return false;
		}

		public virtual void TrackAttack() { }

		public virtual void OnDone()
		{
			Finish();
		}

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
			if (GetNotifyMgr() != null)
			{
				Hashtable data = new Hashtable();
				data.Add("behaviour", this);
				GetNotifyMgr().PostNotify(NotifyType.RobotAttackDone, this, data);
			}
			Destroy(this);
		}

		protected void PauseGame()
		{
			if (GetNotifyMgr() != null) { GetNotifyMgr().PostNotify(NotifyType.PauseGame, this); }
		}

		protected void UnpauseGame()
		{
			if (GetNotifyMgr() != null) { GetNotifyMgr().PostNotify(NotifyType.UnpauseGame, this); }
		}

		protected string GetAnimationName()
		{
			return infoAttack != null ? infoAttack.animName : string.Empty;
		}

		protected string GetTarget()
		{
			return goTarget != null ? goTarget.name : string.Empty;
		}

		protected int ComputeFinalDamage()
		{
			return (int)(damage * rangeFactor);
		}

		protected int ComputeFinalHeal()
		{
			return heal;
		}

		/// <summary>User property "lastattack": the attack's name.</summary>
		protected void UpdateUsageProperty()
		{
			if (infoAttack == null)
			{
				return;
			}
			Analytics.AddUserProperty("lastattack", infoAttack.name);
			Analytics.UpdateUserProperties();
		}

		/// <summary>The fight applies hits; nothing is applied here yet.</summary>
		protected void PostFighterHit() { }
	}
}
