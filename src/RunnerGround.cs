/*
 * Drives the ground-running player character through a state machine whose named states are
 * registered in Awake, each with enter, update and sometimes exit handlers. Update reads the
 * ground below, ticks the state machine, then runs input, jump, power-up, shadow, attack and
 * distance upkeep. FixedUpdate turns the current state into body velocity, and recomputes speed
 * and jump physics from distance while running or jumping. Game events such as revive, pit death,
 * power-up pickup, head start and run end arrive as notifications through listeners added in
 * OnEnable and removed in OnDisable. Several flags, such as finishedRunning, allowPitJump,
 * freeRevive and jumpCount, are shared between those handlers and the state callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Swrve;
using Swrve.ResourceManager;

namespace LORVINEX
{	
	public class RunnerGround : RunnerController
	{
		// We only need the first result currently
		private const int RESULTS_SIZE = 2;

		[Tooltip("DO NOT TWEAK. JUST FOR DEBUGGING")]
		public float speedCurrent;
		/// <summary>
		/// Set to the start x in InitStartPos, and in SetStartDistOnRevive to a point behind the
		/// revive position.
		/// </summary>
		private float speedStartDist;

		[Header("Climb")]
		public bool climbEnabled;
		
		// We do not always want to kill the player after attacking, 
		// as in the Sword powerup.
		private bool attackActive;

		/// <summary>
		/// Decided on entering Dead; while it is true, UpdateDead keeps posting PlayerRevive and
		/// the RunPlayerDead notification is never sent.
		/// </summary>
		private bool freeRevive;

		// Cheat to fly
		private bool flyCheatActive;
		
		// These are for the mid-air sword collider
		private GameObject midairSwordColliderObj;
		private Collider2D midairSwordCollider;

		// The initial distance during head start
		private float headStartDistance;
		// To know where head start ends
		// This collider must coincide with konnyHeadStart.sprite in prefab
		private GameObject headStartColliderObj;
		private Collider2D headStartCollider;
		
		// Used for controlling when our player can no longer do a pit jump
		// - After we fall a certain distance, we can no longer pit jump
		private float fallStartY;
		
		[Header("Sound FX")]
		public AudioClip clipHeadStart;
		public AudioClip clipJump;
		public AudioClip clipJumpLand;
		

		
		private GameObject goCenter;
		private GameObject goGroundCheck;
		private GameObject goJumpTrigger;
		private	GameObject goAttackTrigger;
		private Transform playerShadow;
		private Transform runDust;
		/// <summary>
		/// Refreshed at the start of every Update by RaycastDown and read later in the same frame
		/// by UpdateShadow.
		/// </summary>
		private RaycastHit2D raycastDownHit;
		
		private Vector3 startPos;
		/// <summary>
		/// Holds the widest x and the tallest y over all child collider bounds, taken separately,
		/// so the two may come from different colliders; OnRunPlayerRevive uses the x to space its
		/// landing probes.
		/// </summary>
		private Vector3 colliderMaxSize;
		/// <summary>
		/// Working copy of the body velocity within one FixedUpdate; FixedUpdateJump sets its y
		/// before it is written back.
		/// </summary>
		private Vector2 tempVelocity;
		
		public Animator runnerAnimator;
		

		/// <summary>
		/// Each hash is compared with fsm.GetCurrentStateHash() in FixedUpdate, so it must be built
		/// from exactly the name registered in Awake.
		/// </summary>
		private int hashStop; 	
		private int hashRun;
		private int hashHeadStart;
		private int hashJumpBegin;
		private int hashJumpUp;
		private int hashJumpPeak;
		private int hashJumpLand;
		private int hashDying;
		private int hashFallPit;
		private int hashDead;
		private int hashClimb;
		private int hashRevive;
		private int hashReviveLand;
		private int hashFlyCheat;
		
		/// <summary>
		/// Set by OnRunEndReached. While it is true, enemy, hazard and pit deaths are ignored and
		/// IsCheatKeyHeld reports true. Cleared once Stop pays out experience, or when Stop is
		/// exited.
		/// </summary>
		private bool finishedRunning;
		/// <summary>
		/// Read from user data in OnEnable; while false, EnterDead grants a free revive.
		/// </summary>
		private bool robotTutorialDone;
		
		
		#region Speed Variables
		[Header("Speed")]	
		public float cheatSpeedMult = 2.0f;

		/// <summary>
		/// FixedUpdate sets the animator speed to speedCurrent divided by this, so at speed 10 with
		/// a baseline of 5 the run animation plays at double rate.
		/// </summary>
		public float speedAnimBaseline = 5.0f;
		/// <summary>
		/// Distance/speed table passed to the inherited GetSpeedCurrent; loadRunnerSwrveVariables
		/// replaces it with remote values when the load succeeds.
		/// </summary>
		public List<DistanceSpeed> speedTarget = new List<DistanceSpeed>();

		#endregion Speed Variables
		
		
		#region Jump Variables
			// In Unity Units
			public float jumpHeight = 3.0f;
			/// <summary>
			/// Together with jumpHeight, sets the arc computed in AdjustJumpSpeed.
			/// </summary>
			public float jumpDistance = 1.7f;
			/// <summary>
			/// Recomputed by AdjustJumpSpeed on every call, so the value set here only matters
			/// before the first call.
			/// </summary>
			public float jumpSpeed = 10f;
			
			public float jumpSpeedNextFactor = 0.5f; // 2nd jumpy and onwards speed, will be a multiple of jumpSpeed
			/// <summary>
			/// Launch speed for every jump after the first in a chain, derived as jumpSpeed times
			/// jumpSpeedNextFactor.
			/// </summary>
			private float jumpSpeedNext = 10.0f;
			
			// Jump min updates, in FixedUpdate()s, which occur every 0.02s
			public int jumpMinUpdate = 5;
			/// <summary>
			/// Jumps allowed before landing; CanJump compares jumpCount against it, so the default
			/// of 2 allows a double jump.
			/// </summary>
			public int jumpMax = 2;
			
			[Header("Jump")]
			private float jumpMidPointX;
			/// <summary>
			/// Desired vertical acceleration, turned into a gravity scale against ENGINE_GRAVITY.
			/// </summary>
			private float jumpGravity;
			/// <summary>
			/// Read from Physics2D.gravity.y in OnEnable, which runs before Start, so it is set
			/// before Init first calls AdjustJumpSpeed.
			/// </summary>
			private float ENGINE_GRAVITY;
			/// <summary>
			/// Jumps taken since last touching ground; reset in EnterRun and on landing, and forced
			/// up to jumpMax - 1 when a pit fall begins.
			/// </summary>
			private int jumpCount;
			/// <summary>
			/// Physics steps left in which FixedUpdateJump holds the upward velocity; StartJump
			/// sets it to jumpMinUpdate, and releasing the button zeroes it.
			/// </summary>
			private int jumpFixedUpdate;
			/// <summary>
			/// Counts the forced-lift steps already applied in this jump; JumpButtonReleased
			/// ignores a release until at least one has run.
			/// </summary>
			private int jumpFixedUpdateCount;
			/// <summary>
			/// Launch speed picked by StartJump: jumpSpeed for the first jump, jumpSpeedNext for
			/// later ones.
			/// </summary>
			private float jumpSpeedCurrent;
		#endregion Jump Variables
		
		
		#region Climb Variables
			/// <summary>
			/// Countdown reset to climbDurationTotal in StartClimb and decreased by UpdateClimb.
			/// </summary>
			private float climbDuration = 0.5f;
			public float climbDurationTotal = 0.5f;
			public Vector2 climbVelocity = new Vector2(0.5f, 1.0f);
		#endregion Climb Variables
		
		
		#region Attack Variables
			[Header("Attack")]	
			public float attackDuration = 0.5f;
			/// <summary>
			/// Its limit is replaced by attackDuration in Init; it paces how long the attack
			/// trigger stays on and how often continuous slashes repeat.
			/// </summary>
			private Counter attackTimer = new Counter(0.5f);
			
			public float enemyBounceVelCoeff = 0.25f;
			/// <summary>
			/// Recomputed in AdjustJumpSpeed as jumpSpeed times enemyBounceVelCoeff, and applied as
			/// the upward velocity in OnRunPlayerJumpOverEnemy.
			/// </summary>
			public float enemyBounceVelocity = 5f;
		#endregion Attack Variables
		
		
		#region Midair Sword Variables
			[Header("Midair Sword Parameters")]	

			//determines whether use colliders that extend especially for mid-air.
			public bool isMidairSword = true;
			//delay when the collider will appear once jumping, in seconds
			[Tooltip("Delay when the collider will appear once jumping, in seconds")] 
			public float midairStartDelay = 0.3f; 
			/// <summary>
			/// Airborne time accumulated while the Sword power-up is active; UpdatePowerUp shows
			/// the midair collider once this reaches midairStartDelay and zeroes it on the ground.
			/// </summary>
			private float midairStartTimer = 0f;
			//position of the collider relative to the sprite's position
			public Vector2 midairSwordColliderRelativePosition = new Vector2(0f, 0f);
			//radius of the collider that kills enemies
			public float midairSwordColliderRadius = 4f;
		#endregion Midair Sword Variables
		
		
		#region Headstart Variables
			[Header("Head Start Boost")]	
			
			public float headStartY = 1.0f;
			public float headStartSpeed = 35.0f;
			public iTween.EaseType headStartEasing = iTween.EaseType.easeInOutQuad;
			
			//This collider must coincide with konnyHeadStart.sprite in prefab
			
			//width and height of the collider that kills minions and grabs coins
			[Tooltip("Width and height of the collider that kills minions and grabs coins")]
			public Vector2 headStartColliderSize = new Vector2(3f, 6f);
			//position of the collider relative to the sprite's position
			[Tooltip("Position of the collider relative to the sprite's position")]
			public Vector2 headStartColliderRelativePosition = new Vector2(1f, 0f);
		#endregion Headstart Variables
		
		
		#region Pit Variables
			/// <summary>
			/// Restarted each time EnterFallPit runs.
			/// </summary>
			private Counter fallPitTimer = new Counter(0.5f);
			
			// allows the PC to jump once while falling
			private bool allowPitJump = true;
			
			// RESULTS_SIZE is how many overlaps to store
			private Collider2D[] results = new Collider2D[RESULTS_SIZE];
			
			// Y value when player falls below and will be teleported back in up
			public float undergroundLimitY = -4.0f;
			// Max fall distance to allow pit jumping for, in units
			public float pitJumpLimitY = -2.0f;
		#endregion Pit Variables
		
		/// <summary>
		/// Holds the current player state; transitions happen from state updates, input,
		/// notifications and public calls, and callbacks run from fsm.Update inside Update.
		/// </summary>
		private FSM fsm = new FSM();
		/// <summary>
		/// Colliders switched off by DisableCollidersTemp, kept so that EnableCollidersTemp turns
		/// back on exactly those and no others.
		/// </summary>
		private List<Collider2D> tempColliderSet = new List<Collider2D>();
		/// <summary>
		/// Quarter-second wait in the Teleport state before the runner plane is switched.
		/// </summary>
		private Counter teleportDelay = new Counter(0.25f);
		
		
		public RunnerGround() {}
		
		/// <summary>
		/// Registers each state name with its callbacks, caches name hashes for FixedUpdate, and
		/// builds the two helper trigger colliders, so all of it is in place before Start calls
		/// Init.
		/// </summary>
		private void Awake() 
		{
			// FSM setup
			fsm.AddState("Stop", 			EnterStop, UpdateStop, ExitStop, true);	
			fsm.AddState("Run", 			EnterRun, UpdateRun);	
			fsm.AddState("HeadStart", 		EnterHeadStart, UpdateHeadStart, ExitHeadStart);
			fsm.AddState("JumpBegin", 		EnterJumpBegin, UpdateJumpBegin);
			fsm.AddState("JumpUp", 			EnterJumpUp, UpdateJumpUp);
			fsm.AddState("JumpPeak", 		EnterJumpPeak, UpdateJumpPeak);
			fsm.AddState("JumpLand", 		EnterJumpLand, UpdateJumpLand);
			fsm.AddState("Dying", 			EnterDying, UpdateDying);
			fsm.AddState("FallPit", 		EnterFallPit, UpdateFallPit, 	ExitFallPit);
			fsm.AddState("Dead", 			EnterDead, UpdateDead, ExitDead);	
			fsm.AddState("Climb", 			EnterClimb, UpdateClimb);
			fsm.AddState("Revive", 			EnterRevive, UpdateRevive);
			fsm.AddState("ReviveLand", 		EnterReviveLand, UpdateReviveLand);
			fsm.AddState("FlyCheat", 		EnterFlyCheat, UpdateFlyCheat, ExitFlyCheat);
			fsm.AddState("Teleport", 		EnterTeleport, UpdateTeleport, ExitTeleport);
			
			// The hash
			this.hashStop = Util.StringToHash("Stop");
			this.hashRun = Util.StringToHash("Run");
			this.hashHeadStart = Util.StringToHash("HeadStart");
			this.hashJumpBegin = Util.StringToHash("JumpBegin");
			this.hashJumpUp = Util.StringToHash("JumpUp");
			this.hashJumpPeak = Util.StringToHash("JumpPeak");
			this.hashJumpLand = Util.StringToHash("JumpLand");
			this.hashDying = Util.StringToHash("Dying");
			this.hashFallPit = Util.StringToHash("FallPit");
			this.hashDead = Util.StringToHash("Dead");
			this.hashClimb = Util.StringToHash("Climb");
			this.hashRevive = Util.StringToHash("Revive");
			this.hashReviveLand = Util.StringToHash("ReviveLand");
			this.hashFlyCheat = Util.StringToHash("FlyCheat");
			
			InitHeadStartCollider();
			InitMidairSwordCollider();
		}
		
		/// <summary>
		/// Builds a trigger box child once; the null guard stops repeated calls from making
		/// duplicates. It stays inactive until EnterHeadStart.
		/// </summary>
		private void InitHeadStartCollider()
		{
			if (this.headStartColliderObj != null) 
				return;
			
			this.headStartColliderObj = new GameObject("HeadStartCollider");
			this.headStartColliderObj.tag = "HeadstartCollider";
			this.headStartColliderObj.transform.parent = this.transform;
			this.headStartColliderObj.transform.localPosition = headStartColliderRelativePosition;
			// The box gets its size from the object's local scale, not from the collider's size,
			// so headStartColliderSize scales the collider's default box.
			this.headStartColliderObj.transform.localScale = headStartColliderSize;
			this.headStartCollider = this.headStartColliderObj.AddComponent<BoxCollider2D>();
			this.headStartCollider.isTrigger = true;
			this.headStartColliderObj.SetActive(false);
		}

		/// <summary>
		/// Builds a circular trigger child once, sized through local scale by
		/// midairSwordColliderRadius; UpdatePowerUp switches it on only while the Sword power-up is
		/// active and the player is airborne.
		/// </summary>
		private void InitMidairSwordCollider()
		{
			if (this.midairSwordColliderObj != null) 
				return;
			
			this.midairSwordColliderObj = new GameObject("MidairSwordCollider");
			this.midairSwordColliderObj.transform.parent = this.transform;
			this.midairSwordColliderObj.transform.localPosition = midairSwordColliderRelativePosition;
			float r = midairSwordColliderRadius;
			this.midairSwordColliderObj.transform.localScale = new Vector2(r, r);
			this.midairSwordCollider = this.midairSwordColliderObj.AddComponent<CircleCollider2D>();
			this.midairSwordColliderObj.AddComponent<RunnerKillEnemyTrigger>();
			this.midairSwordCollider.isTrigger = true;
			this.midairSwordColliderObj.SetActive(false);
		}
		
		/// <summary>
		/// Fits a BoundingBox added at runtime to the object, then runs the full Init.
		/// </summary>
		private void Start() 
		{
			// Code that creates a binding box
			BoundingBox bb = this.gameObject.AddComponent<BoundingBox>();
			if (bb != null) {
				bb.Fit();	
			}
			
			Init();
		}
		
		#region SwrveVariableLoad
		/// <summary>
		/// Looks up a remote resource named after this GameObject and reads attributes keyed
		/// DistanceSpeedThreshold0, DistanceSpeedThreshold1 and so on, in index order, into a new
		/// speed table.
		/// </summary>
		private void loadRunnerSwrveVariables()
		{
			string objectName = this.gameObject.transform.name;
			List<RunnerController.DistanceSpeed> speedThreshold = null;

			try
			{
				// first go to the worldSet and load it up
				SwrveResourceManager resMan = SwrveComponent.Instance.SDK.ResourceManager;
				
				// Get our Resource for the Runner_Ground
				SwrveResource sr_runner = resMan.GetResource(objectName);
				
				string targetKey = "DistanceSpeedThreshold";
				speedThreshold = new List<RunnerController.DistanceSpeed>();
				
				// Parse the Speedthreshold
				if(sr_runner != null && sr_runner.Attributes != null)
				{
					char[] delimiterChars = { ' ', ',', '\n' };
					// Missing indices are skipped, so gaps in the key numbering do not stop the
					// scan.
					for (int i = 0; i <= sr_runner.Attributes.Count; i++)
					{
						string key = targetKey + i.ToString();
						
						if(sr_runner.Attributes.ContainsKey(key))
						{
							string rawAttribute = sr_runner.Attributes[key];
							string[] attributeArray = rawAttribute.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
							// For an attribute "120, 8" the split gives ["120", "8"], so the entry
							// has distance 120 and speed 8; any text after the second token is
							// ignored.
							DistanceSpeed ds = new DistanceSpeed(float.Parse(attributeArray[0]), float.Parse(attributeArray[1]));
							speedThreshold.Add(ds);
						}	
					}	
				}
			} 
			catch (Exception e)
			{
				// On any failure, such as a missing SDK instance or a value that does not parse,
				// the error is logged and speedTarget keeps its previous table.
				Debug.LogError("Something went wrong trying to get " + objectName + " values from Swrve :" + e.ToString());
				return;
			}
			
			// The list is created before the resource is checked, so a resource that is absent or
			// has no attributes still replaces speedTarget with an empty list.
			if(speedThreshold != null)
			{
				this.speedTarget = speedThreshold;
			}
		}
		#endregion SwrveVariableLoad
		
		/// <summary>
		/// Resets the controller for a run: loads speed data, forces Stop, sleeps the body, finds
		/// the helper children, clears power-up and attack state, measures colliders, then derives
		/// jump physics.
		/// </summary>
		public override void Init() 
		{
			base.Init();
			
			loadRunnerSwrveVariables();
			fsm.SetState("Stop", true);
			
			// Rigidbody
			this.rigidbody2D.Sleep();
			
			this.finishedRunning = false;
			
			{ // Find objects
				Transform tfChild;
				
				tfChild = transform.Find("Center");
				if (tfChild) { goCenter = tfChild.gameObject; }
				
				tfChild = transform.Find("GroundCheck");
				if (tfChild) { goGroundCheck = tfChild.gameObject; }
	
				// For MC/PC jump
				tfChild = transform.Find("JumpTrigger");
				if (tfChild) { goJumpTrigger = tfChild.gameObject; }
				// Hidden here; from then on FixedUpdate shows it only while the body moves
				// downward.
				if (goJumpTrigger != null) { goJumpTrigger.SetActive(false); }
				
				// For PC attack
				goAttackTrigger = Util.Find(this.gameObject, "AttackTrigger");
				if (goAttackTrigger != null) { goAttackTrigger.SetActive(false); }
							
				GameObject goDetected;
				
				goDetected = Util.Find(this.gameObject, "PlayerShadow");
				if (goDetected != null) { playerShadow = goDetected.transform; }
				
				goDetected = Util.Find(this.gameObject, "RunDust");
				if (goDetected != null) { runDust = goDetected.transform; }
			}
			
			
			ResetPowerUp();
			
			// For attack
			attackTimer.SetLimit(attackDuration);
			attackTimer.Reset();
			attackActive = false;
			
			// Collider size
			colliderMaxSize = Vector3.zero;
				
			// Example: child colliders of 1 by 2 and 3 by 0.5 give colliderMaxSize (3, 2).
			Collider2D[] colliders = this.GetComponentsInChildren<Collider2D>();
			foreach (Collider2D col in colliders) {
				if (col.bounds.size.x > colliderMaxSize.x) {
					colliderMaxSize.x = col.bounds.size.x;
				}
				if (col.bounds.size.y > colliderMaxSize.y) {
					colliderMaxSize.y = col.bounds.size.y;
				}
			}
			
			{ // Jump
				InitJumpPhysics();
			}
		}
		

		/// <summary>
		/// Sets the gravity scale and jump speeds for the current speedCurrent before the first
		/// physics step.
		/// </summary>
		private void InitJumpPhysics() 
		{
			jumpMidPointX = jumpDistance / 2; // Probably don't need this
			AdjustJumpSpeed();
		}
		
		/// <summary>
		/// Derives the jump arc from the run speed v so that the arc keeps the same shape in
		/// distance as speed changes. Launch speed is 2hv/d and gravity is -2hv²/d², so the free
		/// apex height v0²/(2|g|) equals h and it is reached after d of horizontal travel. Example:
		/// h 3, d 1.7, v 10 gives jumpSpeed about 35.3, gravity about -207.6, jumpSpeedNext 17.6 at
		/// factor 0.5 and bounce 8.8 at coefficient 0.25.
		/// </summary>
		private void AdjustJumpSpeed()
		{
			float halfSpeed = 0.5f * speedCurrent;
			
			// Physics
			jumpGravity = (-8.0f * jumpHeight * (halfSpeed * halfSpeed)) / Mathf.Pow(jumpDistance, 2);
			jumpSpeed = (4.0f * jumpHeight * (speedCurrent / 2)) / jumpDistance;
			
			jumpSpeedNext = jumpSpeed * jumpSpeedNextFactor;
			enemyBounceVelocity = jumpSpeed * enemyBounceVelCoeff;
			// Unity applies gravityScale times the global gravity, so this ratio makes the body
			// fall at jumpGravity; with gravity -9.81 the example above gives a scale of about
			// 21.2.
			this.rigidbody2D.gravityScale = jumpGravity / ENGINE_GRAVITY;
		}
		
		/// <summary>
		/// Subscribes all notification handlers and caches engine gravity; the handlers are removed
		/// again in OnDisable.
		/// </summary>
		public override void OnEnable()   // Set in Inspector: Awake or onEnable
		{ 		
			base.OnEnable();
			
			NotifyMgr notifyMgr = GetNotifyMgr();
			if (notifyMgr != null) 
			{
				notifyMgr.AddListener(NotifyType.RunEnter, OnRunEnter);
				notifyMgr.AddListener(NotifyType.PlayerRevive, OnRunPlayerRevive);
				
				notifyMgr.AddListener(NotifyType.RunPlayerJumpOverEnemy, OnRunPlayerJumpOverEnemy);
				
				notifyMgr.AddListener(NotifyType.PowerUpCollect, OnPowerUpCollect);
				notifyMgr.AddListener(NotifyType.RunSwordKillEnemy, OnSwordSlash);
				notifyMgr.AddListener(NotifyType.RunCollectItem, OnCollectItem);
				
				notifyMgr.AddListener(NotifyType.RunPitKillPlayer, OnPitKillPlayer);
				notifyMgr.AddListener(NotifyType.RunPlayerFirstJump, OnPlayerJump);
				notifyMgr.AddListener(NotifyType.RunPlayerDoubleJump, OnPlayerJump);
				notifyMgr.AddListener(NotifyType.RunPlayerStartRun, OnStartRunning);
				
				notifyMgr.AddListener(NotifyType.RunFlyCheat, OnFlyCheat);
				
				notifyMgr.AddListener(NotifyType.RunEndReached, OnRunEndReached);
				
				// Only refreshed when a notify manager exists; otherwise the previous value stays.
				this.robotTutorialDone = 
					(GameMgr.GetUDM().GetInt("TutorialRobotDone", 0) == 1);
			}
			
			// Turn on sprite
			goPlayerSprite.SetActive(true);
			goTeleportFX.SetActive(false);
			
			ENGINE_GRAVITY = Physics2D.gravity.y;
		}
		
		/// <summary>
		/// Removes exactly the listeners added in OnEnable, so a disabled controller gets no run
		/// events.
		/// </summary>
		public override void OnDisable() 
		{  
			base.OnDisable();
			
			NotifyMgr notifyMgr = GetNotifyMgr();
			if (notifyMgr != null) 
			{
				notifyMgr.RemoveListener(NotifyType.RunEnter, OnRunEnter);
				notifyMgr.RemoveListener(NotifyType.PlayerRevive, OnRunPlayerRevive);
				
				notifyMgr.RemoveListener(NotifyType.RunPlayerJumpOverEnemy, OnRunPlayerJumpOverEnemy);
			
				notifyMgr.RemoveListener(NotifyType.PowerUpCollect, OnPowerUpCollect);		
				notifyMgr.RemoveListener(NotifyType.RunSwordKillEnemy, OnSwordSlash);
				notifyMgr.RemoveListener(NotifyType.RunCollectItem, OnCollectItem);
				
				notifyMgr.RemoveListener(NotifyType.RunPitKillPlayer, OnPitKillPlayer);
				notifyMgr.RemoveListener(NotifyType.RunPlayerFirstJump, OnPlayerJump);
				notifyMgr.RemoveListener(NotifyType.RunPlayerDoubleJump, OnPlayerJump);
				notifyMgr.RemoveListener(NotifyType.RunPlayerStartRun, OnStartRunning);
				
				notifyMgr.RemoveListener(NotifyType.RunFlyCheat, OnFlyCheat);
				
				notifyMgr.RemoveListener(NotifyType.RunEndReached, OnRunEndReached);
			}
		}
		
		#region Updates
			/// <summary>
			/// Runs per frame only while time is not paused. The state machine ticks first, and the
			/// per-frame helpers then see the state it leaves behind.
			/// </summary>
			void Update() 
			{
				// Return if paused
				if (Time.timeScale <= 0) { return; }
				
				// Note: This call must be done before fsm.Update()!
				RaycastDown();
				
				// fsm state 	
				fsm.Update();
				
				UpdateTimeInUse();
				UpdateInput();
				UpdateJump();
				UpdatePowerUp();
				UpdateShadow();
				UpdateSection();
				UpdateAttackTrigger();
				UpdateDistance();
				UpdateBoosts();
				
				UpdateRunnerFinished();

				// For kill cheat
				if (Input.GetKeyDown(KeyCode.D)) {
					// Debug key that kills the player at once.
					SetDying();
				}
				
				if (Input.GetKeyDown(KeyCode.P)) {
					// Debug key that grants the Sword power-up for 10 seconds through the normal
					// pickup handler; the duration is boxed as float, the type OnPowerUpCollect
					// unboxes.
					Hashtable ht = new Hashtable();
					Notify n = new Notify();
					ht.Add("name", "Sword");
					ht.Add("duration", 10f);
					ht.Add("cheat", "true");
					n.data = ht;
					
					OnPowerUpCollect(n);
				}
				
				if (gsRun == null) { return; }
				
				// Store distance
				if (!gsRun.DistanceReached()) {
					// The distance is saved every frame until the run state reports the target
					// distance reached.
					GameMgr.GetUDM().SetInt("RunPlayerDistance", GetDistance());
				}
			}
			
			/// <summary>
			/// Converts the current state into body velocity. A few states set their own velocity
			/// and return early, and states that are not running freeze x or sleep the body.
			/// Running and jumping states get distance-based speed, forced jump lift and the peak
			/// transition.
			/// </summary>
			void FixedUpdate() 
			{
				int fsmCurrHash = fsm.GetCurrentStateHash();
				
				// Some states will overwrite FixedUpdate physics behavior
				// We want to exit out as these states don't need the logic below
				
				if (fsmCurrHash == hashFlyCheat) {
					// Fly cheat moves at the boosted speed with no speed refresh or jump logic.
					Vector2 vel = rigidbody2D.velocity;
					vel.x = this.speedCurrent * this.cheatSpeedMult;
					rigidbody2D.velocity = vel;
					return;
				}
				else if (fsmCurrHash == hashReviveLand)
				{
					// Keeps the body awake so that it drops onto the landing spot chosen in
					// OnRunPlayerRevive.
					if (this.rigidbody2D.IsSleeping()) {
						this.rigidbody2D.WakeUp();
					}
					
					return;
				}
				else if (fsmCurrHash == hashFallPit)
				{
					// fall vertically
					Vector2 vel = rigidbody2D.velocity;
					// Cancels forward motion so gravity alone carries the player down the pit.
					vel.x = 0f;
					rigidbody2D.velocity = vel;
					return;
				}
				
				// See if our current state is a running state 
				// This determines whether we continue to run!
				
				int[] stateFlags = {hashRun, hashJumpBegin, hashJumpUp, hashJumpPeak, hashJumpLand};
				
				bool bRunning = false;
				
				foreach (int stateFlag in stateFlags) {
					if (fsmCurrHash == stateFlag) { bRunning = true; break; }
				}
				
				if (!bRunning) {
					// These states keep their vertical velocity, so a body already falling still
					// settles on the ground.
					if (fsmCurrHash == hashDying || 
						fsmCurrHash == hashDead || 
						fsmCurrHash == hashStop) {
						// player should remain on the ground
						Vector3 vel = rigidbody2D.velocity;
						vel.x = 0f;
						rigidbody2D.velocity = vel;
					}
					else {
						// Any other non-running state, such as HeadStart, Climb, Revive or
						// Teleport, is held still with a sleeping body.
						rigidbody2D.velocity = Vector3.zero;
						rigidbody2D.Sleep();
					}
					
					return;
				}
				
				// Update speed
				speedCurrent = GetSpeedCurrent(speedTarget, startPos);
				// Re-run on every physics step because jump speed and gravity scale depend on the
				// speed just computed.
				AdjustJumpSpeed();
				
				// Velocity
				tempVelocity = rigidbody2D.velocity;
				tempVelocity.x = speedCurrent;
		
				if (runnerAnimator != null) {
					// modify the runners speed by a % of their current speed / their target
		
					// realize that this is a circular dependency, but i always hate having magic numbers in code, so this is an alternative.
					float animSpeed = speedCurrent / speedAnimBaseline; 
			
					runnerAnimator.speed = animSpeed;
				}
				
				// The added !finishedRunning means the speed boost follows only the real cheat
				// key, even though the override of IsCheatKeyHeld also returns true after the run
				// ends.
				if (this.IsCheatKeyHeld() && 
					!finishedRunning) 
				{ 
					tempVelocity.x = this.cheatSpeedMult * speedCurrent; 
				}
				
				// May write the forced jump velocity into tempVelocity and the body before the
				// peak check below reads it.
				FixedUpdateJump();
				
				// Reached the jump peak
				if (jumpFixedUpdate <= 0 && tempVelocity.y < 0 && fsmCurrHash == hashJumpUp) {
					// The peak is declared only after the forced lift frames are used up and the
					// body has started to descend while in JumpUp.
					fsm.SetState("JumpPeak");
				}
				
				// Writes the velocity only when it has changed, so values that FixedUpdateJump
				// already assigned are not set twice.
				if (tempVelocity != rigidbody2D.velocity) {
					rigidbody2D.velocity = tempVelocity;
				}
				
				if (goJumpTrigger != null) {
					// for PC/MC, so that we cannot jump while going upwards
					goJumpTrigger.SetActive(rigidbody2D.velocity.y < 0);
				}
			}
		
			
			public override bool IsCheatKeyHeld()
			{
				return base.IsCheatKeyHeld() || this.finishedRunning;
			}
			
			private void UpdateRunnerFinished()
			{
			}
			
			/// <summary>
			/// Starts a jump on a press while running, in any jump phase, or while falling in a pit
			/// that still allows one jump; other states ignore the press.
			/// </summary>
			private void UpdateJump() 
			{
				// We only allow jumping when not pressing down
				// This disables player's ability to repeat jump (By holding jump) because it just reverts back to Run state
				// so it always has to enter the trigger (IAP: EnterJumpBegin()
				if (jumpBtn == ButtonState.Pressed) {
					int fsmCurrHash = fsm.GetCurrentStateHash();
					
					int[] stateFlags = {hashRun, hashJumpBegin, hashJumpUp, hashJumpPeak, hashJumpLand, hashFallPit};
					
					foreach (int stateFlag in stateFlags) {
						if (fsmCurrHash != stateFlag) { continue; }
						
						// A pit fall accepts a jump only until UpdateFallPit or ExitFallPit clears
						// allowPitJump.
						if (fsmCurrHash == hashFallPit && !this.allowPitJump) { continue; }
				
						// When jumpCount has reached jumpMax the press is dropped.
						if (!StartJump()) { return; }
						
						break;
					}
				}
			}
			
			// Can be triggered via receiving input or FixedUpdate()
			private void FixedUpdateJump() 
			{
				// Each physics step with frames left pins the vertical velocity to the launch
				// speed; with jumpMinUpdate 5 and 0.02 s steps, holding the button lifts for 0.1 s
				// before gravity takes over.
				if (jumpFixedUpdate > 0) {
					jumpFixedUpdate--;
					jumpFixedUpdateCount++;
					
					tempVelocity.y = jumpSpeedCurrent;
					this.rigidbody2D.velocity = tempVelocity;
					
					// Auto-release
					if (jumpFixedUpdate < 0) {
						jumpBtn = ButtonState.Released;
						jumpFixedUpdate = 0;
					}
				}
			}
		#endregion Updates
		
		#region Physics 
			private void OnCollisionEnter2D(Collision2D col)  
			{
				
			}

			private void OnCollisionStay2D(Collision2D col) 
			{
				
			}
			
			private void OnCollisionExit2D(Collision2D col)
			{
				
			}
			
			/// <summary>
			/// Shield protection is inferred only from the active power-up name.
			/// </summary>
			public override bool IsShielded() 
			{
				return (this.powerUpName == "Shield");
			}
		
			public override void SetDying() 
			{
				fsm.SetState("Dying");
			}
			
			/// <summary>
			/// Reports false while jumping by IsJumping, or in JumpPeak or JumpLand, and true in
			/// every other state, including FallPit, Climb and Stop.
			/// </summary>
			public bool IsGrounded() 
			{
				bool bJumping = IsJumping();
				if (bJumping) { return !bJumping; }
				
				string fsmCurr = fsm.GetCurrentState();
				if (fsmCurr == "JumpPeak") { return false; }
				if (fsmCurr == "JumpLand") { return false; }
				
				return true;
			}
			
			/// <summary>
			/// Also counts as jumping while forced lift frames remain, even if the state has
			/// already moved on.
			/// </summary>
			public bool IsJumping() 
			{
				string fsmCurr = fsm.GetCurrentState();
				if (fsmCurr == "JumpBegin") { return true; }
				if (fsmCurr == "JumpUp") { return true; }
				
				if (jumpFixedUpdate > 0) { return true; }
				
				return false;
			}
			
			/// <summary>
			/// Zero vertical velocity also counts as falling, so a body at rest returns true.
			/// </summary>
			public bool IsFalling() 
			{ 
				if (rigidbody2D.velocity.y <= 0) {
					Util.LogDebug("falling!");
					return true;
				}
				
				return false;
			}
		#endregion Physics
		
		#region States and StateMachine
			public override bool IsRunStarted() 
			{
				return fsm.GetCurrentState() != "Stop";
			}
			
			public override bool IsStop() 
			{
				return fsm.GetCurrentState() == "Stop";
			}
			
			public override bool IsDead() 
			{
				return fsm.GetCurrentState() == "Dead";
			}
			
			/// <summary>
			/// A pit fall counts as dying, so attack input and pit kills are ignored during it.
			/// </summary>
			public override bool IsDying() 
			{
				return fsm.GetCurrentState() == "Dying" 
				    || fsm.GetCurrentState() == "FallPit";
			}
			
			public Vector3 GetStartPos() 
			{
				return startPos;
			}
			
			protected override void SetStop() 
			{
				fsm.SetState("Stop");
			}
		
			private void SetAnimation(string animationName) 
			{ 	
				Util.SetAnimation(goPlayerSprite, animationName, this.powerUpName);
			}
			
			/// <summary>
			/// Silences audio, shows the pose, and turns every non-trigger collider on the root
			/// object back on.
			/// </summary>
			private void EnterStop() 
			{ 
				if (audio != null) { 
					this.audio.Stop();
				}
				
				SetAnimation("Pose");
				
				// Re-enable all colliders
				Collider2D[] cols = GetComponents<Collider2D>();
				foreach (Collider2D col in cols) {
					if (col.isTrigger) { continue; }
					col.enabled = true;
				}
			}
			
			/// <summary>
			/// Starts the run loop sound and refills the jump count and the pit-jump allowance.
			/// </summary>
			private void EnterRun() { 
				SetAnimation("Run"); 
				
				// Play Run Loop
				if (this.audio != null && this.clipRunLoop != null) { 
					this.audio.clip = this.clipRunLoop;
					this.audio.Play();
				}
				
				this.jumpCount = 0;
				this.allowPitJump = true;
			}
			
			/// <summary>
			/// Prepares the head start, then tweens the player forward by headStartDistance with
			/// its kill-and-collect box active. iTween calls OnHeadStartComplete by name on this
			/// object when the move ends, and that call moves the state to Run.
			/// </summary>
			private void EnterHeadStart() 
			{
				InitHeadStart();
				
				Vector3 p = transform.position;
				p.x += this.headStartDistance;
				
				// Head start collider
				if (this.headStartColliderObj != null) { 
					this.headStartColliderObj.SetActive(true); 
				}
				
				Hashtable ht = new Hashtable();				
				ht.Add("easeType", this.headStartEasing.ToString());
				ht.Add("speed", this.headStartSpeed);
				ht.Add("position", p);
				
				// OnComplete Callback
				ht.Add("oncomplete", "OnHeadStartComplete");
				
				// The run collider set stays disabled for the whole tween.
				iTween.MoveTo(this.gameObject, ht);
				
				GetNotifyMgr().PostNotify(NotifyType.RunHeadStartBegin, this);
			}

			/// <summary>
			/// Uses the head start setup without a tween; FixedUpdate supplies forward motion and
			/// UpdateFlyCheat ends the state when the cheat is toggled off.
			/// </summary>
			private void EnterFlyCheat() 
			{
				InitHeadStart();
				
				GetNotifyMgr().PostNotify(NotifyType.RunHeadStartBegin, this);
			}
			
			/// <summary>
			/// Makes the body kinematic, stores and disables the colliders, and places the player
			/// at headStartY; ExitHeadStart or ExitFlyCheat undoes the kinematic flag.
			/// </summary>
			private void InitHeadStart()
			{
				SetAnimation("HeadStart");
				
				if (this.rigidbody2D != null) {
					this.rigidbody2D.isKinematic = true;
				}
				
				// Play Music & SFX
				if (clipHeadStart != null && GetAudioMgr() != null) { 
					GetAudioMgr().PlaySFX(clipHeadStart);	
				}
				
				// --
				// Examine small colliders that do not allow you to jump
				DisableCollidersTemp();
				
				Vector3 pos = transform.position;
				pos.y = headStartY;
				transform.position = pos;
			}

			private void EnterJumpBegin() 
			{ 
				SetAnimation("JumpBegin");	
			}
			
			private void EnterJumpUp() { }
			
			/// <summary>
			/// Colliders switched off by a head start or pit fall come back here; a player that
			/// jumps out of a pit regains them at the top of the jump.
			/// </summary>
			private void EnterJumpPeak()
			{
				// Re-enable all the colliders
				if (this.tempColliderSet.Count > 0) {
					EnableCollidersTemp();
				}
				
				SetAnimation("JumpPeak");	
			}
			
			private void EnterJumpLand() 
			{ 
			}
			
			private void EnterClimb() { }
			
			/// <summary>
			/// Records the fall start height, switches colliders off so the player drops through,
			/// and restarts the fall timer.
			/// </summary>
			private void EnterFallPit() 
			{
				// abruptly end the jump
				if (this.allowPitJump) {
					// Leaves exactly one jump: with jumpMax 2, jumpCount becomes 1, so CanJump
					// allows one more.
					jumpCount = jumpMax - 1;
				}
				fallStartY = transform.position.y;
				
				DisableCollidersTemp();
				
				fallPitTimer.Reset();
			}
			
			/// <summary>
			/// Disables player-enemy collision globally, hides the sword collider, stops motion and
			/// plays the death animation; ExitDead restores enemy collision.
			/// </summary>
			private void EnterDying() 
			{
				ToggleEnemyCollision(false);
				if (this.midairSwordColliderObj != null) {
					this.midairSwordColliderObj.SetActive(false);
				}
				
				GetAudioMgr().PlaySFX(clipDeath);	
				
				rigidbody2D.velocity = new Vector2(0.0f, 0.0f);
				SetAnimation("Death");
					
				ToggleChildObject("Trail", false);
				ToggleChildObject("RunDust", false);
				
				NotifyMgr notifyMgr = GetNotifyMgr();
				if (notifyMgr != null) { 
					notifyMgr.PostNotify(NotifyType.RunPlayerDying, this);
				}
			}

			/// <summary>
			/// Grants a free revive in multiplayer, before the robot tutorial is done, or when any
			/// boost reports it can revive. Without one, RunPlayerDead is posted.
			/// </summary>
			private void EnterDead() 
			{ 
				this.freeRevive = false;
				if (NemesisDatas.MultiPlayer) {
					this.freeRevive = true;
				}
				
				NotifyMgr notifyMgr = GetNotifyMgr();
				TutorialMgr tutMgr = GetTutorialMgr();
				
		

				if (!robotTutorialDone) {
					this.freeRevive = true;	
				}
				else {
					// The first boost that can revive decides it; the rest are not checked.
					foreach (RunBoostLogic boost in boostSet) {
						if (boost == null) { continue; }
						
						if (!boost.CanRevive(this)) { continue; }
						
						this.freeRevive = true;
						break;
					}
				}
				
				if (!this.freeRevive && notifyMgr != null) {
					notifyMgr.PostNotify(NotifyType.RunPlayerDead, this);
				}
			}

			private void EnterRevive()
			{
				SetAnimation("Revive");
			}
			
			private void EnterReviveLand()
			{
				Collider2D[] cols = this.GetComponents<Collider2D>();
				foreach (Collider2D col in cols) {
					if (col.isTrigger) { continue; }
					col.enabled = true;
				}
				
				SetAnimation("RevivePit");
			}
			
			/// <summary>
			/// After the run end, waits until the pose animation is no longer playing, then adds
			/// the level target distance to buffered experience. Clearing finishedRunning makes the
			/// payout happen once.
			/// </summary>
			private void UpdateStop() 
			{ 
				if (!finishedRunning || 
					Util.IsAnimationPlaying(goPlayerSprite, "Pose")) 
				{
					return;
				}
				
				GameStateMgr gsm = GetGameStateMgr();
				if (gsm == null) { return; }
				
				int levelExp = GetUserDataMgr().GetInt("RunLevelTargetDistance", 0);
				
				GetUserDataMgr().AddInt("BufferedExperience", levelExp, false);
				this.finishedRunning = false;
			}
			
			/// <summary>
			/// Tracks pit depth. Example: a fall starting at y 0 with pitJumpLimitY -2 loses the
			/// pit jump at y -2, and at undergroundLimitY -4 the player is stopped and set to
			/// Dying.
			/// </summary>
			private void UpdateFallPit()
			{
				if (transform.position.y - fallStartY <= pitJumpLimitY) {
					this.allowPitJump = false;
				}
				
				if (transform.position.y <= undergroundLimitY) {
					rigidbody2D.velocity = Vector3.zero;
					rigidbody2D.Sleep();
					SetDying();
				}
			}
			
			private void UpdateRun() 
			{ 
				// Waiting for jump btn
				
				// Track high score
				UpdateHighScore();
			}
			
			private void UpdateHeadStart() 
			{
			}
			
			/// <summary>
			/// Ends the fly cheat the same way a head start ends once OnFlyCheat toggles the flag
			/// off.
			/// </summary>
			private void UpdateFlyCheat()
			{
				if (!this.flyCheatActive) {
					OnHeadStartComplete();
				}
			}
			
			private void UpdateJumpBegin() 
			{ 
				// Q: Any particular reason to make JumpBegin a tweenable animation,
				// rather than a momentary mechanic?
				// A: it is a really short jump animation
				if (!Util.IsAnimationPlaying(goPlayerSprite, "JumpBegin")) {
					fsm.SetState("JumpUp");
				}
			}
			
			private void UpdateJumpUp() 
			{ 
				if (this.powerUpName == "Sword") {
					if (!Util.IsAnimationPlaying(this.goPlayerSprite, "JumpUp")) {
						SetAnimation("JumpUp");	
					}
				}
			}
					
			/// <summary>
			/// JumpPeak lasts a single update before handing over to JumpLand.
			/// </summary>
			private void UpdateJumpPeak() 
			{
				fsm.SetState("JumpLand");
			}
			
			/// <summary>
			/// Landing needs ground within 0.5 units of the ground-check point; it then returns to
			/// Run and refills jumps.
			/// </summary>
			private void UpdateJumpLand() 
			{ 
				if (GroundCheck(goGroundCheck, 0.5f)) { 
					fsm.SetState("Run"); 
					GetAudioMgr().PlaySFX(clipJumpLand);
					jumpCount = 0;
				}	
			}
			
			/// <summary>
			/// Moves the player by climbVelocity each frame without physics, and ends the climb
			/// when the time runs out or when the center point no longer overlaps ground within 1
			/// unit.
			/// </summary>
			private void UpdateClimb()
			{
				if (!this.climbEnabled) { return; }
				
				climbDuration -= Time.deltaTime;
				if (climbDuration <= 0) {
					StopClimb();
					return;	
				}
				
				Vector3 pos = transform.position;
				pos = pos + (Vector3) (this.climbVelocity * Time.deltaTime);
				transform.position = pos;
				
				if (!GroundCheck(goCenter, 1.0f)) { StopClimb();	return;	}
			}
			
			/// <summary>
			/// Waits until the death animation reaches its Dead clip before entering the Dead
			/// state.
			/// </summary>
			private void UpdateDying() 
			{
				if (!Util.IsAnimationPlaying(this.goPlayerSprite, "Dead")) {
					return;
				}
				
				fsm.SetState("Dead");	
			}
			
			/// <summary>
			/// Repeats the revive request each frame until a handler moves the state out of Dead.
			/// </summary>
			private void UpdateDead() 
			{ 
				if (this.freeRevive) {
					NotifyMgr notifyMgr = GetNotifyMgr();
					if (notifyMgr != null) { 
						notifyMgr.PostNotify(NotifyType.PlayerRevive, this);
					}
				}
			}
			
			/// <summary>
			/// Returns to Stop once the revive animation reaches its pose, and moves the
			/// speed-curve origin back.
			/// </summary>
			private void UpdateRevive() 
			{ 
				if (Util.IsAnimationPlaying(goPlayerSprite, "Pose")) {
					fsm.SetState("Stop");
					SetStartDistOnRevive();
				}
			}
			
			/// <summary>
			/// Used when reviving from a fall: returns to Stop only after landing within 0.5 units
			/// of ground.
			/// </summary>
			private void UpdateReviveLand() 
			{ 
				if (GroundCheck(goGroundCheck, 0.5f)) { 
					fsm.SetState("Stop"); 
					SetStartDistOnRevive();
				}	
			}
		
			/// <summary>
			/// Counts down the power-up only after the run has started, resets it when time runs
			/// out, and keeps the midair sword collider in step with the Sword power-up and
			/// airborne time.
			/// </summary>
			private void UpdatePowerUp() 
			{
				if (!IsRunStarted()) { return; }
				
				if (powerUpTime > 0) { 
					float currTime = powerUpTime;
					powerUpTime -= Time.deltaTime;
							
					if (powerUpTime <= 0) { 
						ResetPowerUp();
						GetAudioMgr().PlaySFX(clipPowerUpEnd);
					}
					
					// Fading when almost over
					if (powerUpTime < powerupFadeStart && 
						currTime >= powerupFadeStart) 
					{
						// Plays only on the frame the time crosses the fade threshold; for
						// example, with a threshold of 2, a step from 2.01 to 1.99 plays it once.
						GetAudioMgr().PlaySFX(clipPowerUpFade);	
					}
				}
				
				if (powerUpGo) {
					PowerUpController ctrl = powerUpGo.GetComponent<PowerUpController>();
					if (ctrl) {
						ctrl.UpdateTime(powerUpTime);
					}
				}
				
				// Midair sword collider
				if (this.midairSwordColliderObj == null) { 
					return; 
				}
				
				// The comparison ignores case; any other power-up, or none, keeps the midair
				// collider off.
				if (string.Compare(powerUpName, "Sword", true) == 0) {
					if (!IsGrounded()) { 
						midairStartTimer += Time.deltaTime;	
						if (midairStartTimer >= midairStartDelay) {
							midairSwordColliderObj.SetActive(true);
						}
					}
					else {
						midairStartTimer = 0.0f;
						midairSwordColliderObj.SetActive(false);
					}
				}		
				else {
					midairStartTimer = 0.0f;
					midairSwordColliderObj.SetActive(false);
				}	
			}

			/// <summary>
			/// Puts the shadow at the ground point under the player, and shows the run dust only in
			/// Run while grounded.
			/// </summary>
			private void UpdateShadow() 
			{
				if (playerShadow != null) {
					Vector3 pos = raycastDownHit.point;
					playerShadow.position = pos;
				}
				
				// Run dust is hidden while airborne. It is moved and shown on the ground only in
				// the Run state.
				if (runDust && runDust.renderer) {
					if (!GroundCheck(goGroundCheck, 0.5f)) {
						runDust.gameObject.SetActive(false);	
					}
					else if (fsm.GetCurrentState() == "Run") {
						runDust.gameObject.SetActive(true);
						Vector3 pos = raycastDownHit.point;
						// Lowers the dust by half its rendered height from the ground point.
						pos.y -= runDust.renderer.bounds.size.y * 0.5f;
						runDust.position = pos;
					}
				}
			}
			
			/// <summary>
			/// Once the attack timer runs out, continuous tap mode plays another slash and restarts
			/// the timer, so slashing repeats while the button is held; other modes hide the
			/// trigger and end the attack.
			/// </summary>
			private void UpdateAttackTrigger() 
			{
				if (!attackActive) { return; }
		
				// Animation can have multiple attack/release cycles as long as user keeps tapping
				attackTimer.Update(Time.deltaTime);
				if (attackTimer.IsReady() && goAttackTrigger != null) {
					if (GameMgr.GetUDM().GetInt("RightTapMode", 0) == (int)RightTapModeType.CONTINUOUS) {
					    Util.SetAnimation(this.goPlayerSprite, "Slash", this.powerUpName);
						attackTimer.Reset();
					} else {
						goAttackTrigger.SetActive(false);	
						attackActive = false;
					}
				}
			}
			
			private void ExitStop() {
				this.finishedRunning = false;
			}
			
			/// <summary>
			/// Hides the head start box once it ends, before the normal run colliders come back.
			/// </summary>
			private void ExitHeadStart()
			{
				if (this.rigidbody2D != null) {
					this.rigidbody2D.isKinematic = false;
				}
				
				// Turn off head start collider so it doesn't interfere with motorbike collider
				if (this.headStartColliderObj != null) { 
					this.headStartColliderObj.SetActive(false); 
				}
			}
			
			/// <summary>
			/// Runs when a revive moves out of Dead, restoring the enemy collisions that EnterDying
			/// switched off.
			/// </summary>
			private void ExitDead() 
			{ 
				ToggleEnemyCollision(true);
			}
			
			private void ExitFlyCheat()
			{
				if (this.rigidbody2D != null) {
					this.rigidbody2D.isKinematic = false;
				}
			}
		
			
			/// <summary>
			/// Leaving the pit state in any way uses up the pit jump until EnterRun refills it.
			/// </summary>
			private void ExitFallPit()
			{
				this.allowPitJump = false;
			}
			
			#region TeleportLogic
			/// <summary>
			/// Hides the player sprite and shows the teleport effect; it returns early when either
			/// object is missing.
			/// </summary>
			private void EnterTeleport()
			{
				if (this.goPlayerSprite == null || this.goTeleportFX == null) { return; }
				
				SetAnimation("Pose");
				this.goPlayerSprite.SetActive(false);
				this.goTeleportFX.SetActive(true);
			}
			
			/// <summary>
			/// After the pose check and a 0.25 s delay, asks the current run state to switch to the
			/// sky plane.
			/// </summary>
			private void UpdateTeleport()
			{
				if (Util.IsAnimationPlaying(this.goPlayerSprite, "Pose")) { return; }
				
				this.teleportDelay.Update(Time.deltaTime);
				if (this.teleportDelay.IsReady()) {
					this.teleportDelay.Reset();
					
					GSRun gs = GetGameStateMgr().GetCurrentState() as GSRun;
					if (gs != null) { 
						gs.SetRunnerPlane(RunnerPlane.Sky);
					}
				}
			}
		
			private void ExitTeleport() {}
			#endregion TeleportLogic
		#endregion States and StateMachine
		
		#region Input Handlers - Overrides
			/// <summary>
			/// A release before any lift step has run is ignored, so even a short tap gets at least
			/// one step of lift; later releases cut the lift short.
			/// </summary>
			public override void JumpButtonReleased() 
			{
				if (jumpFixedUpdateCount == 0) { return; }
				
				// Note, we only release when the button is held beyond a certain time
				jumpBtn = ButtonState.Released;
				jumpFixedUpdate = 0;
			}
				
			/// <summary>
			/// Slashes only with the Sword power-up and while alive. When the slash animation
			/// cannot start yet, the trigger is left alone; otherwise it is switched on and the
			/// attack timer restarts.
			/// </summary>
			public override void AttackButtonPressed() 
			{
				if (IsDead() || IsDying()) { return; }
				
				base.AttackButtonPressed();
				
				if (this.powerUpName != "Sword") { return; }
				
				// If the animation is still waiting, then don't continue
				if (!Util.SetAnimation(this.goPlayerSprite, "Slash", this.powerUpName)) {
					return;
				}
						
				if (goAttackTrigger != null) {
					goAttackTrigger.SetActive(true);
					attackActive = true;
					attackTimer.Reset();
					
					if (GetNotifyMgr() != null) GetNotifyMgr().PostNotify(NotifyType.RunSwordSlash, this);
				}	
			}
				
			public override void AttackButtonRepeat() 
			{
				if (IsDead() || IsDying()) { return; }
				
				base.AttackButtonRepeat();
			}
			
			/// <summary>
			/// In continuous tap mode, releasing ends the attack at once and sets the timer ready
			/// so that the next press starts clean.
			/// </summary>
			public override void AttackButtonReleased() 
			{
				base.AttackButtonReleased();
				
				if (this.powerUpName != "Sword") { return; }
				
				if (GameMgr.GetUDM().GetInt("RightTapMode", 0) == (int)RightTapModeType.CONTINUOUS) {
					goAttackTrigger.SetActive(false);
					this.attackActive = false;
					this.attackTimer.ForceReady();
				}
			}
		#endregion Input Handlers - Overrides
		
		#region Misc Helpers - ToggleEchildObject, ToggleAnimations, ToggleGroundCollision, ToggleEnemyCollision, StartRun, GroundCheck
			private void ToggleChildObject(string name, bool isActive) 
			{
				Transform tf = this.transform.Find(name);
				if (tf == null) { return; }
				
				GameObject go = tf.gameObject;
				if (go == null) { return; }
				
				go.SetActive(isActive);
			}
			
			/// <summary>
			/// Only direct children are visited; animators deeper in the hierarchy are unaffected.
			/// </summary>
			private void ToggleAnimations(bool isEnabled)
			{
				foreach (Transform tf in this.transform) {
					if (!tf) { continue; }
					
					if (tf.gameObject == null) { continue; }
					
					Animator anim = tf.gameObject.GetComponent<Animator>();
					if (!anim) { continue; }
					
					anim.enabled = isEnabled;
				}
			}
			
			/// <summary>
			/// Physics2D.IgnoreLayerCollision changes the global layer matrix, so this affects
			/// every Ground and Player object, not just this one.
			/// </summary>
			private void ToggleGroundCollision(bool isEnabled)
			{
				int layerGround = LayerMask.NameToLayer("Ground");
				int layerPlayer = LayerMask.NameToLayer("Player");
				Physics2D.IgnoreLayerCollision(layerGround, layerPlayer, !isEnabled); 
			}
			
			private void ToggleEnemyCollision(bool isEnabled)
			{
				int layerEnemy = LayerMask.NameToLayer("Enemy");
				int layerPlayer = LayerMask.NameToLayer("Player");
				Physics2D.IgnoreLayerCollision(layerEnemy, layerPlayer, !isEnabled);
			}
					
			/// <summary>
			/// Resets to Stop, then starts with a head start when a head start boost gives a
			/// positive distance, or goes straight to Run otherwise.
			/// </summary>
			public override void StartRun() 
			{ 
				base.StartRun();
				
				fsm.SetState("Stop", true);
				
				// Obtain head start boost
				this.headStartDistance = this.GetBoostHeadStartDist();
				
				if (this.headStartDistance > 0) {
					fsm.SetState("HeadStart", true);
				}
				else {
					fsm.SetState("Run", true);	
				}
				
				ToggleChildObject("Trail", true);
				ToggleChildObject("RunDust", true);
			}
					
			/// <summary>
			/// Reports whether any collider on the Ground layer overlaps a circle of the given
			/// radius around the object's position.
			/// </summary>
			private bool GroundCheck(GameObject go, float radius) 
			{
				// NOTE: We must CHECK go for null BEFORE this function. This function assumes go is a valid pointer
				Vector3 pos = go.transform.position; 
				Vector2 vGo = new Vector2(pos.x, pos.y);
				
				int groundLayer = 1 << LayerMask.NameToLayer("Ground");
				
				// results is an array of size RESULTS_SIZE
				int resCnt = 0;
				// Only whether the count is above zero matters, so the two-slot results buffer is
				// enough.
				resCnt = Physics2D.OverlapCircleNonAlloc(vGo, radius, results, groundLayer);
				
				if (resCnt > 0) {
					return true;
				}
				
				return false;
			}
			
			/// <summary>
			/// A missing child returns false instead of being checked.
			/// </summary>
			private bool GroundCheck(string ObjectName, float radius) 
			{
				Transform tfChild = this.transform.Find(ObjectName);
				if (!tfChild) { return false; }
				
				return GroundCheck(tfChild.gameObject, radius);
			}
			
			private bool CanJump()
			{
				if (jumpCount >= jumpMax) { return false; }
				
				return true;
			}
			
			// Abstraction to get the GM to set our state to run 
			private void PostRevive() 
			{
				if (GetNotifyMgr() != null) {
					GetNotifyMgr().PostNotify(NotifyType.PlayerRevive, this);
				}
			}
					
			#region Climb	
				/// <summary>
				/// The start position is the reference for distance-based speed and for the revive
				/// height test.
				/// </summary>
				public void InitStartPos() 
				{
					startPos = transform.position;
					speedStartDist = startPos.x;
				}
				
				public void SetJumpPeakState() {
					fsm.SetState("JumpPeak");	
				}
				
				/// <summary>
				/// Enters Climb only when climbing is enabled and the feet are not already touching
				/// ground within 0.05 units; it stops motion and hides the trail.
				/// </summary>
				public void StartClimb()
				{
					// Climbing is not yet working well for all objects, so disable
					if (!climbEnabled) { return; }
					
					if (GroundCheck(goGroundCheck, 0.05f)) { return; }
			
					fsm.SetState("Climb");
					climbDuration = climbDurationTotal;
					this.rigidbody2D.velocity = new Vector2(0.0f, 0.0f);
					
					// Turn off trail
					ToggleChildObject("Trail", false);
				}
				
				/// <summary>
				/// Invoke calls EnableTrail by name half a second later, so the trail comes back
				/// after the climb ends.
				/// </summary>
				public void StopClimb() {				
					// jump to run
					fsm.SetState("Run");
					
					Invoke("EnableTrail", 0.5f);
				}
				
				public void EnableTrail() {
					ToggleChildObject("Trail", true);
				}
			#endregion Climb
		
			/// <summary>
			/// Chooses the launch speed and notification by whether this is the first jump in the
			/// chain, starts the forced-lift frames, counts the jump, and enters JumpBegin; it
			/// returns false when no jumps remain.
			/// </summary>
			private bool StartJump()
			{
				if (!CanJump()) { return false; }
				
				if (jumpCount == 0) {
					jumpSpeedCurrent = jumpSpeed;
					if (GetNotifyMgr() != null) {
						GetNotifyMgr().PostNotify(NotifyType.RunPlayerFirstJump, this);
					}
					GetAudioMgr().PlaySFX(clipJump);
				}
				else {
					jumpSpeedCurrent = jumpSpeedNext;
					if (GetNotifyMgr() != null) {
						GetNotifyMgr().PostNotify(NotifyType.RunPlayerDoubleJump, this);
					}
				}
				
				jumpFixedUpdate = jumpMinUpdate;
				jumpFixedUpdateCount = 0;
				jumpCount++;
				
				fsm.SetState("JumpBegin");
				return true;
			}
			
			/// <summary>
			/// Casts an unlimited ray straight down against the Ground layer only.
			/// </summary>
			private void RaycastDown() 
			{
				int layerMask = 1 << LayerMask.NameToLayer("Ground");
				raycastDownHit = Physics2D.Raycast(transform.position, -Vector2.up, Mathf.Infinity, layerMask);
			}
			
			/// <summary>
			/// Skips colliders that are already disabled, inactive, or belong to a power-up, so the
			/// re-enable step later restores only colliders this method turned off.
			/// </summary>
			private void DisableCollidersTemp()
			{
				Collider2D[] cols = GetComponentsInChildren<Collider2D>();
				
				foreach (Collider2D col in cols) {
					if (col == null || col.gameObject == null) { continue; }
					if (!col.enabled) { continue; }
					
					if (!col.gameObject.activeInHierarchy) { continue; }
					
					if (col.GetComponent<PowerUpController>() != null) { continue; }
					
					col.enabled = false; 
					tempColliderSet.Add(col);
				}
			}
		
			/// <summary>
			/// Clearing the list after re-enabling stops a later call from switching on colliders
			/// that have since been disabled for other reasons.
			/// </summary>
			private void EnableCollidersTemp()
			{
				foreach (Collider2D col in tempColliderSet) { 
					col.enabled = true;	
				}
				tempColliderSet.Clear();
			}
		
			public GameObject GetCurrentSectionGo() 
			{
				return sectionCurrentGo;
			}
		#endregion Misc Helpers
		
		#region Notification Handlers - OnXXXX()
		
			/// <summary>
			/// Counts single and double jumps in the current run state's stats, based on which
			/// notification arrived.
			/// </summary>
			private void OnPlayerJump(Notify n) 
			{	
				GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
				if (gsm == null) { return; }
				
				GSRun gsR = (GSRun)gsm.GetCurrentState();
				if (gsR == null) { return; }
				
				if (n.type == NotifyType.RunPlayerFirstJump) {
					gsR.IncrementJump();
				} else { 
					gsR.IncrementDoubleJump();
				}
			}

			/// <summary>
			/// Each meter run on the ground posts both the generic and the ground-specific meter
			/// notification.
			/// </summary>
			protected override void NotifyRunOneMeter() 
			{
				base.NotifyRunOneMeter();
				
				NotifyMgr notifyMgr = GetNotifyMgr();
				if (notifyMgr != null) {
					notifyMgr.PostNotify(NotifyType.RunAnyOneMeter, this);
					notifyMgr.PostNotify(NotifyType.RunGroundOneMeter, this);
				}
			}
			
			/// <summary>
			/// Ends a head start or fly cheat: returns to Run, announces the end, and restores the
			/// colliders stored when it began.
			/// </summary>
			private void OnHeadStartComplete()
			{
				// Set to run and enable all colliders
				fsm.SetState("Run");
				GetNotifyMgr().PostNotify(NotifyType.RunHeadStartEnd, this);
			
				EnableCollidersTemp();	
			}
			
			private void OnStartRunning(Notify n)
			{
				StartRun();
			}
		
			// Override parent to include local stuff
			public override void OnUIPauseRetry(Notify n) 
			{
				base.OnUIPauseRetry(n);
				ResetPowerUp();
				
				fsm.SetState("Stop");
			}
			
			public override void OnUIPauseQuit(Notify n) 
			{
				fsm.SetState("Stop");
				base.OnUIPauseQuit(n);
			}
		
			private void OnRunEnter(Notify n) {
				fsm.SetState("Stop");
			}
			
			/// <summary>
			/// Picks the revive position and state, resets the power-up, and in single player gives
			/// a revive shield. A death well below the start height searches ahead for solid ground
			/// to land on.
			/// </summary>
			private void OnRunPlayerRevive(Notify n) 
			{
				int GO_LAYER_GROUND = LayerMask.NameToLayer("Ground");
				int GO_BIT_GROUND = 1 << GO_LAYER_GROUND;
				
				int GO_LAYER_HAZARD = LayerMask.NameToLayer("Hazard");
				int GO_BIT_HAZARD = 1 << GO_LAYER_HAZARD;
				
				int GO_LAYER_ENEMY = LayerMask.NameToLayer("Enemy");
				int GO_BIT_ENEMY = 1 << GO_LAYER_ENEMY;
				
				// If you died while falling, go back to the ground
				bool bFallingAfterRevive = 
					transform.position.y <= startPos.y - 0.5f;
				
				// Counts as a fall death when the player is more than half a unit below the start
				// height; for a start height of 0 that means y of -0.5 or lower.
				Vector3 safePos = transform.position;
				bool bSpotFound = false;
				int maxLimit = 50;
				
				if (bFallingAfterRevive) {
					int rayLayerMask = GO_BIT_GROUND | GO_BIT_HAZARD | GO_BIT_ENEMY;
					RaycastHit2D[] raycastHits = new RaycastHit2D[3];
					Vector3[] pos = new Vector3[2];
					float dist = colliderMaxSize.x * 0.5f;
					float rayDist = 50f;
					
					// Go backwards until we find a safe spot to land
					safePos.x += 4;
					// Probing starts 4 units ahead of the death x at the start height; for a
					// collider 1 unit wide, the two probes sit half a unit either side.
					safePos.y = startPos.y;
					
					while (!bSpotFound) {
						// Point1: 1/2 of delta X behind player
						pos[0] = safePos;
						pos[0].x -= dist;
						
						// Point2: 1/2 of delta X in front of player
						pos[1] = safePos;
						pos[1].x += dist;
						
						// Run the two raycasts
						raycastHits[0] = Physics2D.Raycast(pos[0], -Vector2.up, rayDist, rayLayerMask);
						// The rays reach 50 units down and stop at ground, hazards or enemies; a
						// spot counts as safe only if both rays hit the Ground layer.
						raycastHits[1] = Physics2D.Raycast(pos[1], -Vector2.up, rayDist, rayLayerMask);
						
						// A probe with no ground below is not safe either
						bool bHitSomething = raycastHits[0].collider == null || raycastHits[1].collider == null;
						
						// Analyze the raycast results
						foreach (RaycastHit2D raycastHit in raycastHits) {
							// If there is a result
							if (raycastHit.collider != null && raycastHit.collider.gameObject != null) {
								GameObject hit = raycastHit.collider.gameObject;
								// Ensure it is not a hazard
								if (hit.layer != GO_LAYER_GROUND) {
									bHitSomething = true; // Spot is not found
								}
							}
						}
						
						if (bHitSomething) {
							safePos.x += 0.5f;
							
							// Allows up to 50 failed spots, 25 units of forward search, before
							// giving up and leaving the player where it is.
							maxLimit--;
							if (maxLimit <= 0) {
								Debug.LogWarning("Cannot find a safe place to land!!");
								break;
							}
						}
						else {
							bSpotFound = true;	
							// The safe spot is raised 1.25 units so that the player drops onto it
							// in ReviveLand.
							safePos.y += 1.25f;
							transform.position = safePos;
							break;	
						}
					}
					
					fsm.SetState("ReviveLand");
				}
				else {
					fsm.SetState("Revive");
				}
				
				// Starts distance counting again from the revive point.
				prevDistance = GetDistance();
				
				// --
				ResetPowerUp();
				
				if (!NemesisDatas.MultiPlayer) {
					// Set Power up shield
					int shieldDuration = 5;
					
					// Before the run tutorial is finished, the shield is given a duration of -1
					// instead of 5.
					if (GetUserDataMgr().GetInt("TutorialRunDone", 0) != 1) {
						shieldDuration = -1;
					}
					
					// Set the shield
					SetPowerUp("Shield", shieldDuration, false);
					
					// Start the Shield tutorial
					// Enabled IF the following are true:
					//  - TutorialPermaShield = 0 (you have not seen the shield tutorial before)
					//  - TutorialRunDone = 0 (you have not completed the run tutorial)
					UserDataMgr udm = GetUserDataMgr();
					// The perma-shield tutorial runs at most once, because its flag is saved right
					// after it starts.
					if (udm.GetInt("TutorialPermaShield", 0) == 0 
						&& udm.GetInt("TutorialRunDone", 0) == 0)
					{
						Util.LogWarning("TUTORIAL PERMA SHIELD");
						GetTutorialMgr().StartTutorial("_DataRunPermaShieldTute", true);
						GetUserDataMgr().SetInt("TutorialPermaShield", 1);
					}
				}
			}
		
			/// <summary>
			/// Bouncing off an enemy replaces only the vertical velocity, keeping forward speed.
			/// </summary>
			private void OnRunPlayerJumpOverEnemy(Notify n) 
			{
				Vector3 velocity = this.rigidbody2D.velocity;
				velocity.y = this.enemyBounceVelocity;
				this.rigidbody2D.velocity = velocity;
			}
		
			/// <summary>
			/// Ignores notifications without both name and duration, applies the power-up, then
			/// logs an analytics event that carries the character, level and power-up name.
			/// </summary>
			private void OnPowerUpCollect(Notify n) 
			{
				if (n == null) { return; }
				if (n.data == null) { return; }
				
				if (!n.data.ContainsKey("name")) { return; }
				if (!n.data.ContainsKey("duration")) { return; }
		
				string powerUpName = (string)n.data["name"];
				// Unboxing requires a boxed float; a boxed double or int here throws an
				// InvalidCastException.
				float powerUpDuration = (float)n.data["duration"];
				
				if (n.data.ContainsKey("cheat")) { 
					Util.Log("Gained powerup " + powerUpName + "via cheat");
				}
				
				// --
				// Set power up
				SetPowerUp(powerUpName, powerUpDuration, false);
								
				// --
				if (GameMgr.GetUDM() == null) { return; }

				Analytics.EventDataBegin();				
				Analytics.EventSetName("run." + GameMgr.GetUDM().GetCurrCharAndLevel() + ".powerup." + powerUpName); // Don't put sticker name
				Analytics.EventDataEnd();
			}
			
			/// <summary>
			/// Plays the grounded slash animation only while grounded, then records the enemy death
			/// as a sword kill when a name is supplied.
			/// </summary>
			private void OnSwordSlash(Notify n) 
			{
				if (Util.IsAnimationPlaying(this.goPlayerSprite, "Death")) { 
					return;
				}
		
				bool onGround = false;
				//Adjust sword continuous slashing animation frame rate
				if (!IsGrounded()) { onGround = false; }
				else { onGround = true; }
		
				if (onGround) {
			    	Util.SetAnimation(this.goPlayerSprite, "Slash", this.powerUpName, onGround);
				}
				
				if (!n.data.ContainsKey("name")) { return; }
				
				string enemyName = (string)n.data["name"];
				Enemy.TrackDeath(enemyName, "Sword");
			}
			
			/// <summary>
			/// Collecting an item named ItemVehicle starts the teleport sequence; other items are
			/// ignored here.
			/// </summary>
			private void OnCollectItem(Notify n)
			{
				if (n == null || n.data == null) { return; }
				if (!n.data.ContainsKey("name")) { return; }
				
				string inName = (string)n.data["name"];
				if (Util.StringCompare(inName, "ItemVehicle") == 0) {
					fsm.SetState("Teleport");
				}
			}

			/// <summary>
			/// Marks the run finished, which blocks deaths and lets Stop pay out experience; the
			/// finish analytics event is skipped until the run tutorial is done.
			/// </summary>
			private void OnRunEndReached(Notify n) 
			{
				this.finishedRunning = true;
				
				// If you are a new player, do not log a analytic event
				if (GameMgr.GetUDM().GetInt("TutorialRunDone", 0) == 0) {
					return;
				}
			
				if (finishedRunning) {	
					Analytics.EventDataBegin();
					Analytics.EventSetName("run." + GetUserDataMgr().GetCurrCharAndLevel() + ".finish");
					
					AddCommonEventPayload();
					AddRunStatsPayload();
					
					Analytics.EventDataEnd();
				}
			}

			/// <summary>
			/// After the run end, enemy and hazard deaths are ignored.
			/// </summary>
			public override void OnEnemyKillPlayer(Notify n) {
				if (this.finishedRunning) { return; }
				
				base.OnEnemyKillPlayer(n);
			}
			
			public override void OnHazardKillPlayer(Notify n) {
				if (this.finishedRunning) { return; }
				
				base.OnHazardKillPlayer(n);
			}
			
			/// <summary>
			/// Starts a pit fall unless the run has ended, the cheat key is held, or the player is
			/// already dead or dying, and records the cause when a name is given.
			/// </summary>
			private void OnPitKillPlayer(Notify n) 
			{
				if (IsCheatKeyHeld() || finishedRunning) { return; }
				
				if (IsDead() || IsDying()) { return; }
				
				fsm.SetState("FallPit");
		
				if (n != null && n.data != null && n.data.ContainsKey("name")) {
					TrackRunDeath((string)n.data["name"]);	
				}
			}
		
			/// <summary>
			/// Each notification flips the cheat; turning it on enters FlyCheat, and turning it off
			/// is noticed by UpdateFlyCheat.
			/// </summary>
			private void OnFlyCheat(Notify n)
			{
				this.flyCheatActive = !this.flyCheatActive;
				
				if (this.flyCheatActive) {
					fsm.SetState("FlyCheat");
				}
			}
		#endregion Notification Handlers
		
		#region Tutorial and other states
			public void OnSelectSentai() 
			{
				NotifyMgr notifyMgr = GameMgr.Instance.GetNotifyMgr();
				if (notifyMgr == null) { return; }
				
				notifyMgr.PostNotify(NotifyType.RunSentaiSelected, this);
			}
		#endregion Tutorial and other states
		
		/// <summary>
		/// Moves the speed-curve origin back by the second table entry's distance; for example, at
		/// x 300 with speedTarget[1].distance 100 it becomes 200. With fewer than two entries it
		/// stays at the current x.
		/// </summary>
		private void SetStartDistOnRevive() 
		{
			speedStartDist = transform.position.x;
			if (speedTarget != null && speedTarget.Count > 1) {
				speedStartDist -= speedTarget[1].distance;
			}
		}
		
		/// <summary>
		/// A null sprite is ignored, so the previous sprite stays in use.
		/// </summary>
		public void SetGOPlayerSprite(GameObject go) 
		{
			if (go == null) { return; }
			this.goPlayerSprite = go;
		}
		
	} // Class
} // Namespace
