using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A single attack slot: it holds the cooldown and scaled stats and adds a RobotAttackBehaviour
	/// component to the fighter for each use.
	/// </summary>
	public class RobotAttack
	{
		public string name;
		public Counter cooldown = new Counter();
		
		// Original sources from infoRobot
		protected int damage;
		protected int heal;
		protected float tellDelay;
		
		protected GameObject goFighter;
		protected GameObject goTarget;
		protected bool isPlayer;
		protected bool isActive;

		// Derived properties
		protected Vector3 startPos; // Position at attack begin
		protected Vector3 targetPos;// Position of target relative at attack begin
		protected Vector3 attackMoveDelta; // targetPos-startPos
		protected InfoClip clipOverride;
		
		protected InfoRobotAttack infoAttack;
		protected InfoRobotMultiplier infoMult;
		
		protected RobotAttackBehaviour behaviour;
		
		public RobotAttack()
		{
			name = "GenericAttack";
			cooldown = new Counter();
			isPlayer = false;
			isActive = false;
		}

		/// <summary>
		/// A null multiplier becomes a default one. Casting truncates, so base damage 10 × 1.25
		/// becomes 12.
		/// </summary>
		public RobotAttack(InfoRobotAttack info, InfoRobotMultiplier mult)
		{
			infoAttack = info;
			if (mult == null)
			{
				infoMult = new InfoRobotMultiplier();
			}
			else
			{
				infoMult = mult;
			}

			name = infoAttack.name;
			cooldown.SetLimit(infoAttack.baseCooldown * infoMult.multCooldown);
			damage = (int)(infoAttack.baseDamage * infoMult.multDamage);
			heal = (int)(infoAttack.baseHeal * infoMult.multHeal);
			// A negative tellDelay on the multiplier means the attack's own value is used.
			tellDelay = (infoMult.tellDelay < 0) ? (infoAttack.tellDelay) : (infoMult.tellDelay);
		}

		public void Init()
		{
			cooldown.Reset();
			attackMoveDelta = GetMoveDelta();
		}

		public void Setup(bool _isPlayer, GameObject _goFighter, GameObject _goTarget, InfoClip _clipOverride)
		{
			goFighter = _goFighter;
			goTarget = _goTarget;
			isPlayer = _isPlayer;
			clipOverride = _clipOverride;

			// Self-targeted attacks read goFighter without a null check, so goFighter must be set.
			if (infoAttack.targetSelf)
			{
				startPos = goFighter.transform.position;
				targetPos = startPos;
			}
			else
			{
				if (goFighter != null)
					startPos = goFighter.transform.position;
				if (goTarget != null)
					targetPos = goTarget.transform.position;
			}
			Init();
		}
		
		public string GetIcon()
		{
			if (infoAttack != null)
				return infoAttack.icon;

			return string.Empty;
		}

		public Vector3 GetMoveDelta()
		{
			// By default, we just require a delta
			Vector3 delta = new Vector3();
			bool bContact = false;
			// If both goes are present, we use the contact difference instead
			if (goFighter != null && goTarget != null)
			{
				// Contact points take priority; the result is horizontal only because y is zeroed.
				GameObject goAttackContact = Util.Find(goFighter, "AttackContact");
				GameObject goDefendContact = Util.Find(goTarget, "DefendContact");
				if (goAttackContact != null && goDefendContact != null)
				{
					delta = goDefendContact.transform.position - goAttackContact.transform.position;
					bContact = true;
				}
			}
			
			if (!bContact)
			{
				// else use startPos/targetPos delta
				delta = targetPos - startPos;
			}
			
			delta.y = 0;
			
			return delta;
		}

		// We don't pass goFighter/goTarget because we assume they will remain the same
		public void Update(float deltaTime)
		{
			// Don't decrease cooldown while we're attacking
			if (!isActive)
			{
				cooldown.Update(deltaTime);
			}
		}

		public void PreAttack()
		{
			// If this attack is active, we should not trigger another one
			if (isActive)
				return;

			if (goFighter == null)
				return;

			// We reset cooldown during the preattack stage
			// therefore sacrifice the remaining cooldown during this time
			isActive = true;

			// Setup appropriate behaviours
			cooldown.Reset();
			RobotAttackBehaviour behav = AddBehaviour();
			if (behav != null)
			{
				behav.goTarget = goTarget;
				behav.targetPos = targetPos;
				behav.startPos = startPos;
				behav.moveDelta = this.attackMoveDelta;
				behav.isPlayer = this.isPlayer;
				behav.infoAttack = this.infoAttack;
				behav.infoMult = this.infoMult;
				behav.clipOverride = clipOverride;
				behav.damage = this.damage;
				behav.heal = this.heal;
				behav.tellDelay = tellDelay;

				behaviour = behav;
				// Cached reference to the behaviour to route some notifies
				NotifyMgr notifyMgr = GameMgr.Instance.GetNotifyMgr();
				if (notifyMgr != null)
				{
					// The listener is removed again in OnAttackDone once this behaviour reports
					// completion.
					notifyMgr.AddListener(NotifyType.RobotAttackDone, OnAttackDone);
				}
			} else {
				// With no behaviour component added, the attack drops back to inactive.
				isActive = false;
			}
		}
		
		// Conclude an attack, recording stats or triggering visuals
		public virtual void DoAttack()
		{
			if (behaviour != null)
			{
				behaviour.NotifyStartAttack(); // kick start behaviour
			}
		}

		public bool IsActive()
		{
			return isActive;
		}
		
		// Interrupts the attack
		public void Interrupt()
		{
			if (!isActive)
				return;
			if (behaviour == null)
				return;
			behaviour.Interrupt();
		}

		/// <summary>
		/// Unknown attack types fall back to a punch behaviour.
		/// </summary>
		RobotAttackBehaviour AddBehaviour()
		{
			switch (infoAttack.behaviour)
			{
			case RobotAttackType.Punch:
				return goFighter.AddComponent<RobotAttackPunch>();
			case RobotAttackType.Rocket:
				return goFighter.AddComponent<RobotAttackRockets>();
			case RobotAttackType.Sword:
				return goFighter.AddComponent<RobotAttackSword>();
			case RobotAttackType.Heal:
				return goFighter.AddComponent<RobotAttackHeal>();
			case RobotAttackType.Shield:
				return goFighter.AddComponent<RobotAttackShield>();
			case RobotAttackType.Counter:
				return goFighter.AddComponent<RobotAttackCounter>();
			case RobotAttackType.Bazooka:
				return goFighter.AddComponent<RobotAttackBazooka>();
			case RobotAttackType.Grenade:
				return goFighter.AddComponent<RobotAttackGrenade>();
			default:
				return goFighter.AddComponent<RobotAttackPunch>();
			}
		}

		// Registered to global notifier, a way to "exit" behaviour
		public void OnAttackDone(Notify n)
		{
			if (n == null || n.data == null)
				return;
			if (!n.data.ContainsKey("behaviour"))
				return;
			RobotAttackBehaviour ra = (RobotAttackBehaviour)n.data["behaviour"];
			// Every attack instance receives every done notification, so only its own behaviour
			// may clear its state.
			if (ra == behaviour)
			{
				behaviour = null;
				isActive = false;

				if (GameMgr.Instance.GetNotifyMgr() != null)
				{
					GameMgr.Instance.GetNotifyMgr().RemoveListener(NotifyType.RobotAttackDone, OnAttackDone);
				}
			}
		}

		public RobotAttackBehaviour GetBehaviour()
		{
			return behaviour;
		}
		
		// This does not concern with active status, meant for rendering purposes only
		public bool IsReady()
		{
			return cooldown.IsReady();
		}
	};
}
