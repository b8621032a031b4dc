using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// For the player, the attack waits on the charge minigame; an enemy fires immediately.
	/// </summary>
	public class RobotAttackBazooka: RobotAttackBehaviour
	{
		/// <summary>
		/// Listens only while enabled.
		/// </summary>
		public virtual void OnEnable()
		{
			NotifyMgr notifyMgr = GetNotifyMgr();
			if (notifyMgr != null)
			{
				notifyMgr.AddListener(NotifyType.ChargeAttackDone, OnChargeAttackDone);
			}
		}
		
		public virtual void OnDisable()
		{
			NotifyMgr notifyMgr = GetNotifyMgr();
			if (notifyMgr != null)
			{
				notifyMgr.RemoveListener(NotifyType.ChargeAttackDone, OnChargeAttackDone);
			}
		}

		public override void GetInput()
		{
			if (isPlayer)
			{
				StartChargeAttack();
			}
			else
			{
				isAttacking = true;
			}
		}

		public virtual void StartChargeAttack()
		{
			Hashtable data = new Hashtable();
			data.Add("gameobject", goTarget);

			// The game stays paused until ChargeAttackDone arrives with a multiplier; without the
			// multiplier key it stays paused.
			PauseGame();

			// We post a notifier to UI to display a charging minigame
			// and await it's response to trigger our next move
			GetNotifyMgr().PostNotify(NotifyType.ChargeAttack, this, data);
		}

		public virtual void OnChargeAttackDone(Notify n)
		{
			if (n == null || n.data == null)
				return;

			if (!n.data.ContainsKey("multiplier"))
				return;
			// The multiplier must be boxed as a float, or the cast throws.
			rangeFactor = (float)n.data["multiplier"];

			// Only the player path paused the game, so only it unpauses.
			if (isPlayer)
				UnpauseGame();
			
			if (goTarget == null)
				return;

			isAttacking = true;
		}

		public override bool IsWaiting()
		{
			return (Util.IsAnimationPlaying(gameObject, GetAnimationName() + "Action") ||
			        Util.IsAnimationPlaying(gameObject, GetAnimationName() + "Done"));
		}

		public override void TrackAttack()
		{
			Analytics.EventDataBegin();
			Analytics.EventSetName("robot." + GetTarget() + "." + infoAttack.name);
			Analytics.EventAddData("damage", ComputeFinalDamage().ToString());
			Analytics.EventAddData("heal", ComputeFinalHeal().ToString());
			Analytics.EventDataEnd();
			
			UpdateUsageProperty();
		}

		// Do damage here
		public override void OnDone()
		{
			PostFighterHit();

			// Call parent handle behaviour done here to avoid premature destruction
			// We do damage first, then complete our behaviour
			base.OnDone();
		}

		/// <summary>
		/// Left empty, so the attack starts from GetInput and the charge response instead.
		/// </summary>
		public override void NotifyStartAttack()
		{
		}
	};
}
