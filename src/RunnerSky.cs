/*
 * Drives the player's flying vehicle mode through a five-state machine: Stop, Run, Dying, Dead and
 * Revive. Start registers the states, and their enter and update handlers manage sound, animation
 * and notifications. Update advances the machine and, unless dying, runs the input, power-up,
 * section, distance and boost updates. FixedUpdate turns held jump input into upward thrust,
 * applies the fixed forward speed or a dash, tilts the sprite and clamps the fall speed. Coin,
 * distance and time figures for the mode are differences from snapshots taken in StartRun; they
 * feed the death analytics and the coin rollback on pause quit or retry.
 */
namespace LORVINEX
{

	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	using UnityEngine;
	
	
	public class RunnerSky : RunnerController
	{
		public float horzSpeed = 20.0f;
		public float vertSpeed = 20.0f;
		/// <summary>
		/// Floor for vertical speed: FixedUpdate raises any lower y velocity to this value, so with
		/// -10 a fall at -14 becomes -10.
		/// </summary>
		public float downSpeedLimit = -10.0f;
		
		/// <summary>
		/// Z-axis tilt in degrees while thrusting upward; the down value is used when not thrusting
		/// or while dying. Only the rotation changes, never the velocity.
		/// </summary>
		public float tiltUpDegrees = 5.0f;
		public float tiltDownDegrees = 0.0f;
		
		[Tooltip("Turn this on if we want vehicle to dash")]
		public bool dashEnabled = false;
		/// <summary>
		/// While a dash is active and enabled, dashSpeed replaces horzSpeed on x until x has
		/// advanced dashDistance from its start, or until the attack button is released.
		/// </summary>
		[Tooltip("Dash distance in game meters")]
		public float dashDistance = 30.0f;
		public float dashSpeed = 50.0f;		
		/// <summary>
		/// Replaced in Init by the remote value keyed by this GameObject's name, when that value
		/// exists; otherwise this default stays.
		/// </summary>
		[Tooltip("Max time allowed in vehicle mode")]
		public float timeLimit = 10.0f;
		
		/// <summary>
		/// Set by CopySpeedTargetsAndPositionsFrom; FixedUpdate does nothing while it is null.
		/// </summary>
		private List<DistanceSpeed> speedTargetCopy = new List<DistanceSpeed>();
		private Vector3 startPosCopy;
		private FSM fsm = new FSM();
		/// <summary>
		/// World x where the current dash began, captured by AttackButtonPressed.
		/// </summary>
		private float dashStartX;
		private bool dashActive = false;
		/// <summary>
		/// Snapshots taken in StartRun; the ...InMode properties subtract them from the current
		/// values.
		/// </summary>
		private int startingDistance;
		private float startingTime;
		private int startingCoins;

		/// <summary>
		/// Set when the vehicle section ends rather than on a crash; EnterDying and UpdateDying use
		/// it to choose between the exit and death animations, and ExitDying clears it.
		/// </summary>
		private bool expired = false;



		void Start()
		{
			// Setup states
			fsm.AddState("Stop", new FSMStateEventDg(EnterStop), new FSMStateEventDg(UpdateStop), new FSMStateEventDg(ExitStop), true);
			fsm.AddState("Run", new FSMStateEventDg(EnterRun), new FSMStateEventDg(UpdateRun), new FSMStateEventDg(ExitRun));
			fsm.AddState("Dying", new FSMStateEventDg(EnterDying), new FSMStateEventDg(UpdateDying), new FSMStateEventDg(ExitDying));
			fsm.AddState("Dead", new FSMStateEventDg(EnterDead), new FSMStateEventDg(UpdateDead));
			fsm.AddState("Revive", new FSMStateEventDg(EnterRevive), new FSMStateEventDg(UpdateRevive));
			
			// Init runs after the states are registered, because it switches the machine to Stop.
			Init();
		}		
		
		
		public override void OnEnable()
		{
			base.OnEnable();
			
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				nm.AddListener(NotifyType.PowerUpCollect, OnPowerUpCollect);
				nm.AddListener(NotifyType.PlayerRevive, OnPlayerRevive);
				nm.AddListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
				nm.AddListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
				nm.AddListener(NotifyType.RunPlayerStartRun, OnStartRunning);
				nm.AddListener(NotifyType.VehicleEnemyKillPlayer, OnVehicleDead);
				nm.AddListener(NotifyType.VehicleLaserHitEnemy, this.OnVehicleLaserHit);
				nm.AddListener(NotifyType.PowerUpExpired, OnPowerUpExpired); 
				nm.AddListener(NotifyType.VehicleEndReached, OnVehicleEndReached);
			}
			
			// Re-enabling restores full sprite opacity and clears the Dead and Expired animator
			// flags, so a reused vehicle starts from a clean look.
			ResetAlpha();

			Util.SetAnimatorBool(goPlayerSprite, "Dead", false);

			expired = false;
			Util.SetAnimatorBool(goPlayerSprite, "Expired", false);
		}
		
		
		public override void OnDisable()
		{
			base.OnDisable();
			
			// Removes the same nine listeners that OnEnable added, so a disabled vehicle no longer
			// reacts to these events.
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				nm.RemoveListener(NotifyType.PowerUpCollect, OnPowerUpCollect);
				nm.RemoveListener(NotifyType.PlayerRevive, OnPlayerRevive);
				nm.RemoveListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
				nm.RemoveListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
				nm.RemoveListener(NotifyType.RunPlayerStartRun, OnStartRunning);
				nm.RemoveListener(NotifyType.VehicleEnemyKillPlayer, OnVehicleDead);
				nm.RemoveListener(NotifyType.VehicleLaserHitEnemy, this.OnVehicleLaserHit);
				nm.RemoveListener(NotifyType.PowerUpExpired, OnPowerUpExpired); 
				nm.RemoveListener(NotifyType.VehicleEndReached, OnVehicleEndReached);
			}	
		}

		
		void Update()
		{
			fsm.Update();
			
			// While dying, only the state machine advances; input, power-up timing, section,
			// distance and boosts are frozen.
			if (IsDying()) {
				return;
			}

			UpdateTimeInUse();
			UpdateInput();
			UpdatePowerUp();			
			UpdateSection();		// WARNING!: UpdateSection must come before UpdateDistance or else
			UpdateDistance();		// The modified Distance will override distance meter that was calculated
			UpdateBoosts();

			if (gsRun == null) {
				return;
			}
			
			// The shared RunPlayerDistance value is written each frame until the run's target
			// distance is reached, and in endless runs it is written every frame.
			if (!gsRun.DistanceReached() || gsRun.IsEndless()) {
				GameMgr.GetUDM().SetInt("RunPlayerDistance", GetDistance());
			}			
		}
		
		
		void FixedUpdate()
		{
			Vector3 velocity =  (Vector3) rigidbody2D.velocity;
			float tiltAngle = 0.0f;
			
			// Check that we are not hitting null exception
			if (speedTargetCopy == null) {
				Util.LogWarning("RunnerSky: speedTargetCopy and/or startPosCopy not initialized in GSRun; aborting");
				return;
			}
			
			// Forward speed is forced on each physics step, so any x change from collisions lasts
			// only until the next step.
			velocity.x = horzSpeed;
			
			// Holding jump sets a fixed upward speed; without input, y keeps its current value,
			// subject to the clamp below.
			if (jumpBtn == ButtonState.Pressed || jumpBtn == ButtonState.Repeat) {
				if (!IsDying()) {
					velocity.y = vertSpeed;
					
					// Small tilt-up add-on
					tiltAngle = tiltUpDegrees;						
				} else {
					// Small tilt-down effect - Descending effect when dying
					tiltAngle = tiltDownDegrees;	
				}
			} else {
				// Small tilt-down effect - Descending effect when no player input
				tiltAngle = tiltDownDegrees;				
			}
			
			// Perform the dash now
			if( dashActive == true && dashEnabled == true ) {
				// The dash needs both flags, because AttackButtonPressed sets dashActive
				// regardless of dashEnabled. Example: a dash starts at x 100 with dashDistance 30;
				// x uses dashSpeed until a step finds x at 130 or more, and later steps fall back
				// to horzSpeed.
				velocity.x = dashSpeed;
				
				// Calculate distance
				float dashMeter = transform.position.x - dashStartX;
				
				if( dashMeter >= dashDistance ) {
					dashActive = false;     // As soon as dash distance is reached, disable the DASH effect
				}				
			}
			
			// Affect the transform's rotation only. No other changes allowed (affecting the current velocity)
			transform.localRotation = Quaternion.AngleAxis(tiltAngle, new Vector3(0.0f, 0.0f, 1.0f));
			
			// Check in case we reach limit
			if (velocity.y <= downSpeedLimit) {
				// Clamping happens after the thrust branch, so only falling speed is limited.
				velocity.y = downSpeedLimit;
			} 

			rigidbody2D.velocity = (Vector2) velocity;
		}

		
		private float GetSwrveVehicleTimeLimit(string propertyName, float defaultValue)
		{
			float timeLimit = defaultValue;					
			string resourceStr = "VehicleStats";

			// Any failure is logged and the default is returned, including a missing resource
			// (null dereference) or attribute text that does not parse as a float.
			try 
			{					
				var resourceMgr = SwrveComponent.Instance.SDK.ResourceManager;
				var resource = resourceMgr.GetResource(resourceStr);
				
				if (resource.Attributes.ContainsKey(propertyName))
				{
					timeLimit = float.Parse(resource.Attributes[propertyName]);
				}
			}
			catch(Exception e) 
			{
				Debug.LogError("Something went wrong trying to get gem bundle amounts from Swrve :" + e.ToString());
			}
			
			return timeLimit;
		}


		public override void Init()
		{
			base.Init();
			
			Util.Log("RunnerSky::" + System.Reflection.MethodBase.GetCurrentMethod().Name);
			
			// Forcing Stop and sleeping the body keep the vehicle still until StartRun moves it to
			// Run.
			fsm.SetState("Stop", true);
			rigidbody2D.Sleep();
			
			ResetPowerUp();
			
			plane = RunnerPlane.Sky;

			// Because the lookup is keyed by GameObject name, each vehicle prefab can have its own
			// limit, with the current value as fallback.
			timeLimit = GetSwrveVehicleTimeLimit(gameObject.name, timeLimit);

		}
		
		
		public override bool IsShielded()
		{
			// Only the VMShield power-up counts as shielding; OnPlayerRevive grants it for five
			// seconds.
			if (powerUpName == "VMShield") {
				return true;
			}
			
			return false;
		}
		
		
		protected override void SetStop()
		{
			fsm.SetState("Stop", false);
		}
		
		
		public override bool IsDead()
		{
			return (fsm.GetCurrentState() == "Dead");
		}
		
		
		public override bool IsDying()
		{
			if (fsm.GetCurrentState() == "Dying") {
				return true;
			}
			return false;
		}
		
		
		public override void SetDying()
		{
			fsm.SetState("Dying", false);
		}
		
		
		public override bool IsRunStarted()
		{
			// Every state other than Stop counts as started, including Dying, Dead and Revive.
			return (fsm.GetCurrentState() != "Stop");
		}
		
		
		private void UpdatePowerUp()
		{
			if (!IsRunStarted()) {
				return;
			}
		
			if (powerUpTime > 0.0f) {
				// Used for detecting state change (between fade and non-fade)
				float oldPowerUpTime = powerUpTime;
				
				// Counts down by frame time; the end and fade checks below compare this frame's
				// value with the previous one.
				powerUpTime -= Time.deltaTime;
				
				// Revert back
				if (powerUpTime <= 0.0f) {
					// When time runs out, the power-up is cleared and the end sound plays once, in
					// the frame the timer reaches zero or below.
					ResetPowerUp();
					
					GetAudioMgr().PlaySFX(clipPowerUpEnd);	
				}
				
				// Check for fading
				if (powerUpTime < powerupFadeStart &&  oldPowerUpTime >= powerupFadeStart)
				{
					// Fires only in the frame the timer crosses powerupFadeStart. With a fade
					// start of 2, a step from 2.01 to 1.99 plays the sound, and later frames below
					// 2 do not.
					GetAudioMgr().PlaySFX(clipPowerUpFade);	
				}					
			}
			
			// The power-up display gets the remaining time every frame after the run starts, even
			// once it has reached zero.
			if (powerUpGo) {
				PowerUpController pwc = powerUpGo.GetComponent<PowerUpController>();
				if (pwc) {
					pwc.UpdateTime(powerUpTime);
				}
			}
		}
		
		
		public override void StartRun()
		{
			base.StartRun();
			// Snapshots are taken before entering Run, so the InMode properties measure from this
			// moment.
			startingCoins = GameMgr.GetUDM().GetInt("CurrentCoins", 0);
			startingDistance = GetDistance();
			startingTime = GetStateTimeElapsed();
			Analytics.EventDataBegin();
			Analytics.EventSetName(string.Concat("run.", GetUserDataMgr().GetCurrCharAndLevel(), ".powerup.vehicle"));
			Analytics.EventDataEnd();
			
			fsm.SetState("Run", false);
		}
		
		/// <summary>
		/// Dash ability trigger
		/// </summary>
		public override void AttackButtonPressed()
		{
			base.AttackButtonPressed();

			dashActive = true;
			dashStartX = transform.position.x;
		}
		
		
		public override void AttackButtonRepeat()
		{
			base.AttackButtonRepeat();
		}
		
		
		public override void AttackButtonReleased()
		{
			base.AttackButtonReleased();

			// Releasing the attack button ends a dash early, before dashDistance is covered.
			dashActive = false;
		}
		
		
		public override void TrackRunDeath(string cause)
		{
			int level = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
			int coins = this.CoinsCollectedInMode;
			int distance = this.DistanceTravelledInMode;
			float timeInSky = this.TimeSpentInMode;
			// Hands this mode's coins to the run state before the event is built, so they carry
			// over to the ground section.
			this.UpdateSkyCoinList();
			// Example: a GameObject named JetVehicle yields Jet, which gives an event name of the
			// form run.Jet.<kaiju target>.death.<cause>.
			string vehicleName = gameObject.name.Replace("Vehicle", string.Empty);
			string eventName = string.Format("run.{0}.death.{1}", vehicleName + "." + GetUserDataMgr().GetCurrKaijuTarget(), cause);
			
			Analytics.EventDataBegin();
			Analytics.EventSetName(eventName);
			Analytics.EventAddData("distancetravelled", distance.ToString());
			Analytics.EventAddData("timeinsky", timeInSky.ToString());
			// Joins the current section, coin prefab and section difficulty with semicolons.
			Analytics.EventAddData("currentprefab", this.sectionCurrent + ";" + this.GetCurrCoinPrefab() + ";" + this.GetCurrSectionDifficulty().ToString());
			Analytics.EventAddData("coinscollected", coins.ToString());
			Analytics.EventAddData("playerlevel", level.ToString());
			Analytics.EventDataEnd();
		}
		
		
		private void ResetAlpha()
		{
			if (goPlayerSprite == null) {
				return;
			}

			SpriteRenderer[] renderers = goPlayerSprite.GetComponentsInChildren<SpriteRenderer>();
			foreach (SpriteRenderer renderer in renderers) {
				// Keeps each renderer's RGB but writes alpha 1 to its material colour, undoing any
				// transparency left by earlier effects.
				renderer.material.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, 1.0f);
			}
		}


//==================================================================================================================================================================================
// STATES TREE ====================================== STATES TREE ====================================== STATES TREE ====================================== STATES TREE ==========
//==================================================================================================================================================================================
		private void EnterStop()
		{
			return;
		}
		
		
		private void UpdateStop()
		{
		}
		
		
		private void ExitStop()
		{
			return;
		}
		
		
		private void EnterRun()
		{		
			ResetAlpha();

			if (GetAudioMgr() != null)
			{
				// The loop plays only when sound effects are enabled and both the AudioSource and
				// the clip exist; ExitRun stops it.
				if (GetAudioMgr().IsSfxEnabled() && audio != null && clipRunLoop != null) 
				{
					audio.clip = clipRunLoop;
					audio.loop = true;
					audio.Play();
				}					
			}
		}
		
		
		private void UpdateRun()
		{
			UpdateHighScore();
		}
		
		
		private void ExitRun()
		{
			if (audio != null) {
				audio.Stop();
			}
		}
		
		
		private void EnterDying()
		{
			// Ends any power-up at once, so its effects do not carry into the death.
			ResetPowerUp();
			
			if (!expired)
			{
				GetAudioMgr().PlaySFX(clipDeath);
				Util.SetAnimation(goPlayerSprite, "Jet_Death");
			}
			else
			{
				Util.SetAnimation(goPlayerSprite, "Jet_Exit");
			}

			// The dying notification carries the plane as text, which Init sets to Sky.
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				Hashtable param =  new Hashtable();
				param.Add("runnerplane", plane.ToString());
				nm.PostNotify(NotifyType.RunPlayerDying, this, param);
			}
		}
		
		
		private void UpdateDying()
		{
			// Clearing HasLaser lets the animator leave the laser pose. The state then waits,
			// frame by frame, while Jet_LaserExit, Jet_Death (crash only) or Jet_Exit is still
			// playing, and moves to Dead only when none is.
			if (Util.GetAnimatorBool(goPlayerSprite, "HasLaser")) {
				Util.SetAnimatorBool(goPlayerSprite, "HasLaser", false);
			} 
			
			if (Util.IsAnimationPlaying(goPlayerSprite, "Jet_LaserExit")) {
				return;
			}

			if (!expired && Util.IsAnimationPlaying(goPlayerSprite, "Jet_Death")) {
				return;
			}

			if (Util.IsAnimationPlaying(goPlayerSprite, "Jet_Exit")) {
				return;
			}
			// Wait until death animation completes to switch to dead state
			fsm.SetState("Dead", false);
		}
		
		private void ExitDying()
		{
			// After this, a later death takes the crash path unless OnVehicleEndReached sets the
			// flag again.
			expired = false;
		}


		private void EnterDead()
		{
			ResetPowerUp();

			if (goPlayerSprite == null) {
				return;
			}

			// Make sure alpha is solid
			ResetAlpha();
			
			string state = fsm.GetCurrentState();
			if (state != "Run") {
				rigidbody2D.Sleep();
			}
			
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				// Posted only when a player sprite exists, because of the early return above.
				nm.PostNotify(NotifyType.VehiclePlayerDead, this);
			}
		}
		
		
		private void UpdateDead()
		{

		}
		
		
		private void ExitDead()
		{
			return;
		}
		
		
		private void EnterRevive()
		{
			return;
		}
		
		
		private void UpdateRevive()
		{
			// Revive lasts one update and then falls back to Stop, from which a RunPlayerStartRun
			// event starts the run again.
			fsm.SetState("Stop", false);		
		}
		
		
		private void ExitRevive()
		{
			return;
		}
//============================================================================
// STATE TREE END ============================== STATE TREE END ===============================
//============================================================================		

		private void OnPowerUpCollect(Notify n)
		{
			Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);
			
			// A pickup is ignored unless the notification carries both a name and a duration.
			if (n == null) {
				return;
			}
			
			if (n.data == null) {
				return;
			}
			
			if (n.data.ContainsKey("name") == false) {
				return;
			}
			
			if (n.data.ContainsKey("duration") == false) {
				return;
			}
			
			string name = (string)n.data["name"];
			// The duration must be boxed as a float; any other numeric type makes this unboxing
			// cast throw.
			float duration = (float)n.data["duration"];
			Util.Log(name + " + " + duration);

			if (GameMgr.GetUDM() != null)
			{
				Analytics.EventDataBegin();
				Analytics.EventSetName("run." + GameMgr.GetUDM().GetCurrCharAndLevel() + ".powerup.vehicle." + name);
				Analytics.EventDataEnd();
			}
			
			// VMLaser also raises the animator's HasLaser flag; OnPowerUpExpired and UpdateDying
			// clear it.
			if (name == "VMLaser") {
				Util.SetAnimatorBool(goPlayerSprite, "HasLaser", true);
			}
			
			SetPowerUp(name, duration);
		}
		
		
		private void OnPowerUpExpired(Notify n)
		{
			if (n.data.ContainsKey("name") == false) {
				return;
			}

			string name = (string)n.data["name"];
			
			// Of the power-ups, only the laser needs visual cleanup when it expires.
			if (name == "VMLaser") {
				Util.SetAnimatorBool(goPlayerSprite, "HasLaser", false);
			}
		}

		private void OnVehicleEndReached(Notify n)
		{
			// Ignored once dying or dead, so the end of the vehicle section is acted on and
			// tracked only once.
			if (IsDead () || IsDying ()) {
				return;
			}

			fsm.SetState ("Dying", false);

			expired = true;
			Util.SetAnimatorBool(goPlayerSprite, "Expired", expired);

			// Reported to analytics as a death with cause fuel.
			TrackRunDeath ("fuel");
		}

		private void OnPlayerRevive(Notify n)
		{
			Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);
			
			fsm.SetState("Revive", false);
			
			// Add a little invulnerability window for the player upon respawning
			SetPowerUp("VMShield", 5.0f);
			
		}


		private void OnStartRunning(Notify n)
		{
			Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);

			// Start run now
			StartRun();			
		}

		
		public override void OnUIPauseQuit(Notify n)
		{
			// The machine is stopped first, then this mode's coins are taken back, and only then
			// does the base quit handling run.
			fsm.SetState("Stop", false);

			// Reset coins (subtract collected coins from total coins)
			SubtractInvalidCoins();
			
			base.OnUIPauseQuit(n);
		}
		
		
		public void OnVehicleLaserHit(Notify n)
		{
			if (n == null || n.data == null) {
				return;
			}
			if (n.data.ContainsKey("gameobject") == false) {
				return;
			}

			// The hit enemy's kill is tracked under <vehicle>.<kaiju target> with the weapon
			// Laser.
			string vehicleName = gameObject.name.Replace("Vehicle", string.Empty);
			Enemy.TrackDeath(((GameObject)n.data["gameobject"]).name, vehicleName + "." + GameMgr.GetUDM().GetString("CurrentKaijuTarget", string.Empty), "Laser");
		}
		
		public void OnVehicleDead (Notify n)
		{	
			// The enemy that sent this notification is killed as well; a notification from any
			// other sender is ignored.
			Enemy enemy = n.sender as Enemy;
			if (enemy == null) {
				return;
			}
			
			enemy.OnDeath ();
		}
	
		
		protected override void NotifyRunOneMeter()
		{
			base.NotifyRunOneMeter();

			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				// Each meter is announced twice: once for any plane and once for sky only.
				nm.PostNotify(NotifyType.RunAnyOneMeter, this);
				nm.PostNotify(NotifyType.RunSkyOneMeter, this);
			}
		}
		

		public override void OnUIPauseRetry(Notify n)
		{
			// Reset coins (subtract collected coins from total coins)
			SubtractInvalidCoins();
			
			base.OnUIPauseRetry(n);
		}

		
		public void CopySpeedTargetsAndPositionsFrom(RunnerGround rg)
		{
			// This stores a reference to the ground runner's list rather than copying it, so later
			// changes on either side are seen by both.
			speedTargetCopy = rg.speedTarget;
			startPosCopy = rg.GetStartPos();
		}
		
		
		/// <summary>
		/// SubtractInvalidCoins makes sure coin counter <em>doesn't</em> get updated when you run into an obstacle and go back underground
		/// </summary>
		public void SubtractInvalidCoins()
		{
			if (GetUserDataMgr() == null) {
				return;
			}
			
			// Example: with 12 coins gained in the mode, 12 is passed to UseCoins and -12 is added
			// to the saved CurrentCoins, bringing the total back.
			GetUserDataMgr().UseCoins(CoinsCollectedInMode);
			UserDataMgr.AddToPrefsInt("CurrentCoins", CoinsCollectedInMode * -1); // fixed display for total coins
		}
		
		
		public void StartDeathExplosion()
		{
			StartCoroutine(DeathExplosion());
		}
		

		public void CreateExplosion(Vector3 pos)
		{
			GameObject go = Util.Find(gameObject, "Explosion");
			if (go != null) {
				// The Explosion child acts as a template: each call clones it, activates the clone
				// and parents it to the vehicle, so the clone moves with it.
				GameObject explosion = (GameObject)GameObject.Instantiate(go);
				explosion.SetActive(true);
				explosion.transform.parent = transform;
				// A fixed z of -3 replaces the random point's z of 0.
				pos.z = -3.0f;
				explosion.transform.position = pos;
			}
		}
		
		
		IEnumerator DeathExplosion()
		{
			Bounds bounds = Util.GetBounds2D(Util.Find(gameObject, "PlayerSprite"));
			
			// Five explosions, 0.1 seconds apart, at random points inside the player sprite's 2D
			// bounds.
			for (int i = 0; i < 5; i++) {
				
				Vector3 pos = new Vector3();
				pos.x = UnityEngine.Random.Range(bounds.min.x, bounds.max.x);
				pos.y = UnityEngine.Random.Range(bounds.min.y, bounds.max.y);
				CreateExplosion(pos);
				
				yield return new WaitForSeconds(0.1f);
			}
			
			yield return null;
		}
		
		
		IEnumerator Blink()
		{
			if (goPlayerSprite == null) {
				yield break;
			}
			
			SpriteRenderer[] renderers = goPlayerSprite.GetComponentsInChildren<SpriteRenderer>();
			
			while (this.enabled == true && renderers.Length > 0) {
				foreach (SpriteRenderer renderer in renderers) {
					if (renderer == null) {
						continue;
					}
					renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 0.1f);
				}
				
				yield return new WaitForSeconds(0.07f);
				
				foreach (SpriteRenderer renderer in renderers) {
					if (renderer == null) {
						continue;
					}
					renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, 1.0f);
				}
				
				yield return null;
			}
		}


		/// <summary>
		/// Gets the coins collected in mode.
		/// </summary>
		/// <value>The coins collected in mode.</value>
		public int CoinsCollectedInMode
		{
			get {
				// Example: 250 coins at StartRun and 262 now gives 12.
				return GameMgr.GetUDM().GetInt("CurrentCoins", 0) - startingCoins;
			}
		}
		

		public int DistanceTravelledInMode
		{
			get {
				// Meters covered since StartRun.
				return GetDistance() - startingDistance;
			}
		}
		
		
		public float TimeSpentInMode
		{
			get {
				// Elapsed state time since StartRun.
				return GetStateTimeElapsed() - startingTime;
			}
		}

		/// <summary>
		/// Updates the sky coin list so that the coins get saved as we transition back to Ground section.
		/// </summary>
		private void UpdateSkyCoinList()
		{
			GameStateMgr gsMgr = GameMgr.Instance.GetGameStateMgr();
			if (gsMgr == null) {
				return;
			}
			
			GSRun gsRun = (GSRun)gsMgr.GetCurrentState();
			if (gsRun == null) {
				return;
			}

			// Adds this mode's coins to the run state; nothing is added if there is no state
			// manager or no current state.
			gsRun.AddCoinsFromSky(CoinsCollectedInMode);
		}
	}
}
