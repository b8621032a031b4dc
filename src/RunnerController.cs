using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Base of the two runners, RunnerGround and RunnerSky. They declare the Unity messages and
	/// drive the base themselves: Init from their Start, then UpdateInput, UpdateSection,
	/// UpdateDistance and the other Update calls every frame. The base keeps the input buttons,
	/// the distance (world x in meters, shared by both runners), the current section, the
	/// power-up and the run's boosts, and handles pause retry/quit and kills.
	/// </summary>
	public class RunnerController : ALTBehaviour
	{
		[Serializable]
		public class DistanceSpeed
		{
			public float distance;
			public float speed;

			public DistanceSpeed(float distance, float speed)
			{
				this.distance = distance;
				this.speed = speed;
			}
		}

		private const float SPEED_DEFAULT = 10f;

		[SerializeField] protected GameObject goPlayerSprite;
		[SerializeField] protected GameObject goTeleportFX;
		[SerializeField] protected AudioClip clipRunLoop;
		[SerializeField] protected AudioClip clipDeath;
		[SerializeField] protected AudioClip clipPowerUpEnd;
		[SerializeField] protected AudioClip clipPowerUpFade;
		[SerializeField] protected float powerupFadeStart = 2f;

		protected GSRun gsRun;
		protected ButtonState jumpBtn = ButtonState.Released;
		protected string powerUpName = string.Empty;
		protected float powerUpTime;
		protected GameObject powerUpGo;
		protected RunnerPlane plane;
		protected string sectionCurrent = string.Empty;
		protected GameObject sectionCurrentGo;
		protected List<RunBoostLogic> boostSet = new List<RunBoostLogic>();
		/// <summary>The last whole meter announced by UpdateDistance.</summary>
		protected int prevDistance;

		private ButtonState attackBtn = ButtonState.Released;
		private float timeInUse;

		#region Setup
		public virtual void Init()
		{
			GameStateMgr gsm = GetGameStateMgr();
			gsRun = gsm != null ? gsm.GetGameState("run") as GSRun : null;
			jumpBtn = ButtonState.Released;
			attackBtn = ButtonState.Released;
			prevDistance = GetDistance();
			timeInUse = 0f;
			sectionCurrentGo = null;
			sectionCurrent = string.Empty;
		}

		/// <summary>
		/// Runs before the subclass's own OnEnable body: the sprite and teleport effect children
		/// are found (or made empty) here, as the subclasses use them at once.
		/// </summary>
		public virtual void OnEnable()
		{
			if (goPlayerSprite == null) { goPlayerSprite = FindOrAddChild("PlayerSprite"); }
			if (goTeleportFX == null) { goTeleportFX = FindOrAddChild("TeleportFX"); }

			NotifyMgr nm = GetNotifyMgr();
			if (nm == null) { return; }
			nm.AddListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
			nm.AddListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
			nm.AddListener(NotifyType.VehicleLaserHitPlayer, OnHazardKillPlayer);
		}

		public virtual void OnDisable()
		{
			NotifyMgr nm = GetNotifyMgr();
			if (nm == null) { return; }
			nm.RemoveListener(NotifyType.UIPauseRetry, OnUIPauseRetry);
			nm.RemoveListener(NotifyType.UIPauseQuit, OnUIPauseQuit);
			nm.RemoveListener(NotifyType.VehicleLaserHitPlayer, OnHazardKillPlayer);
		}

		private GameObject FindOrAddChild(string childName)
		{
			Transform t = transform.Find(childName);
			if (t != null) { return t.gameObject; }
			GameObject go = new GameObject(childName);
			go.transform.parent = transform;
			return go;
		}
		#endregion Setup

		#region States (the subclasses' FSMs answer these)
		/// <summary>The debug key C: no kills, faster running.</summary>
		public virtual bool IsCheatKeyHeld() { return Input.GetKey(KeyCode.C); }
		public virtual bool IsShielded() { return false; }
		public virtual void SetDying() { }
		public virtual bool IsRunStarted() { return false; }
		public virtual bool IsStop() { return !IsRunStarted(); }
		public virtual bool IsDead() { return false; }
		public virtual bool IsDying() { return false; }
		protected virtual void SetStop() { }

		public void EndRun()
		{
			SetStop();
		}

		/// <summary>
		/// Does not post RunPlayerStartRun: the subclasses call it from that notification's
		/// handler.
		/// </summary>
		public virtual void StartRun()
		{
			jumpBtn = ButtonState.Released;
			prevDistance = GetDistance();
		}
		#endregion States

		#region Input
		/// <summary>
		/// Jump is the Space key or a touch on the left half of the screen; attack is the X key or
		/// a touch on the right half. A button is Pressed for one frame, then Repeat while held.
		/// </summary>
		protected void UpdateInput()
		{
			bool jump = Input.GetKey(KeyCode.Space);
			bool attack = Input.GetKey(KeyCode.X);
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (Input.GetTouch(i).position.x < Screen.width * 0.5f) { jump = true; }
				else { attack = true; }
			}

			if (jump)
			{
				if (jumpBtn == ButtonState.Released) { JumpButtonPressed(); }
				else { JumpButtonRepeat(); }
			}
			else if (jumpBtn != ButtonState.Released)
			{
				jumpBtn = ButtonState.Released;
				JumpButtonReleased();
			}

			if (attack)
			{
				bool held = attackBtn != ButtonState.Released;
				attackBtn = held ? ButtonState.Repeat : ButtonState.Pressed;
				if (held) { AttackButtonRepeat(); }
				else { AttackButtonPressed(); }
			}
			else if (attackBtn != ButtonState.Released)
			{
				attackBtn = ButtonState.Released;
				AttackButtonReleased();
			}
		}

		public virtual void JumpButtonPressed() { jumpBtn = ButtonState.Pressed; }
		public virtual void JumpButtonRepeat() { jumpBtn = ButtonState.Repeat; }
		public virtual void JumpButtonReleased() { jumpBtn = ButtonState.Released; }
		public virtual void AttackButtonPressed() { }
		public virtual void AttackButtonRepeat() { }
		public virtual void AttackButtonReleased() { }
		#endregion Input

		#region Per-frame updates
		protected void UpdateTimeInUse()
		{
			if (IsRunStarted()) { timeInUse += Time.deltaTime; }
		}

		/// <summary>
		/// The section is the DataSection above the ground under the runner; a change posts
		/// CurrentSectionChanged {"gameobject"}.
		/// </summary>
		protected void UpdateSection()
		{
			int groundMask = 1 << LayerMask.NameToLayer("Ground");
			RaycastHit2D hit = Physics2D.Raycast(transform.position, -Vector2.up, Mathf.Infinity, groundMask);
			if (hit.collider == null) { return; }

			DataSection ds = hit.collider.gameObject.GetComponentInParent<DataSection>();
			if (ds == null || ds.gameObject == sectionCurrentGo) { return; }

			sectionCurrentGo = ds.gameObject;
			sectionCurrent = sectionCurrentGo.name;
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null)
			{
				Hashtable data = new Hashtable();
				data.Add("gameobject", sectionCurrentGo);
				nm.PostNotify(NotifyType.CurrentSectionChanged, this, data);
			}
		}

		/// <summary>NotifyRunOneMeter once for every whole meter past prevDistance.</summary>
		protected void UpdateDistance()
		{
			if (!IsRunStarted() || IsDead() || IsDying()) { return; }
			int distance = GetDistance();
			while (prevDistance < distance)
			{
				prevDistance++;
				NotifyRunOneMeter();
			}
		}

		/// <summary>Drops the boosts used up; posts RunBoostConsumed if any.</summary>
		protected void UpdateBoosts()
		{
			if (boostSet.RemoveAll(b => b == null || b.used) > 0 && GetNotifyMgr() != null)
			{
				GetNotifyMgr().PostNotify(NotifyType.RunBoostConsumed, this);
			}
		}

		/// <summary>
		/// Nothing is tracked while running: the summary records the high score
		/// (UserDataMgr.UpdateHighScore).
		/// </summary>
		protected void UpdateHighScore() { }

		protected virtual void NotifyRunOneMeter() { }
		#endregion Per-frame updates

		#region Distance and speed
		/// <summary>Whole meters: the world x, so it carries over from ground to sky.</summary>
		public int GetDistance()
		{
			int x = (int)transform.position.x;
			return x > 0 ? x : 0;
		}

		/// <summary>
		/// The speed of the farthest threshold reached from startPos; SPEED_DEFAULT before the
		/// first one or without thresholds.
		/// </summary>
		protected float GetSpeedCurrent(List<DistanceSpeed> targets, Vector3 startPos)
		{
			float speed = SPEED_DEFAULT;
			if (targets == null) { return speed; }

			float dist = transform.position.x - startPos.x;
			float reached = float.MinValue;
			foreach (DistanceSpeed ds in targets)
			{
				if (ds == null || ds.speed <= 0f || ds.distance > dist || ds.distance < reached) { continue; }
				reached = ds.distance;
				speed = ds.speed;
			}
			return speed;
		}

		protected float GetStateTimeElapsed()
		{
			GameStateMgr gsm = GetGameStateMgr();
			GameState gs = gsm != null ? gsm.GetCurrentState() : null;
			return gs != null ? gs.GetTimeElapsed() : 0f;
		}
		#endregion Distance and speed

		#region Boosts
		public List<DataRunBoosts.Info> GetBoosts()
		{
			List<DataRunBoosts.Info> list = new List<DataRunBoosts.Info>();
			foreach (RunBoostLogic b in boostSet)
			{
				if (b != null && !b.used && b.info != null) { list.Add(b.info); }
			}
			return list;
		}

		/// <summary>The distance of a HeadStart boost, which is used up; 0 without one.</summary>
		protected float GetBoostHeadStartDist()
		{
			foreach (RunBoostLogic b in boostSet)
			{
				if (b == null || b.used || b.info == null || b.info.logic != DataRunBoosts.LogicType.HeadStart) { continue; }
				b.used = true;
				return b.info.distance;
			}
			return 0f;
		}

		public float GetBoostPowerUpDistMult()
		{
			return GetBoostMult(DataRunBoosts.LogicType.PowerUpDist);
		}

		private float GetBoostMult(DataRunBoosts.LogicType logic)
		{
			float mult = 1f;
			foreach (RunBoostLogic b in boostSet)
			{
				if (b != null && !b.used && b.info != null && b.info.logic == logic && b.info.mult > 0f) { mult *= b.info.mult; }
			}
			return mult;
		}
		#endregion Boosts

		#region Power-ups
		/// <summary>
		/// Shows the child named after the power-up, if any. A negative duration never runs out;
		/// a PowerUpTime boost lengthens the others. Posts PowerUpChanged {"name","duration"}
		/// unless silent.
		/// </summary>
		protected void SetPowerUp(string name, float duration, bool silent = false)
		{
			if (powerUpGo != null) { powerUpGo.SetActive(false); }
			if (duration > 0f) { duration *= GetBoostMult(DataRunBoosts.LogicType.PowerUpTime); }

			powerUpName = name;
			powerUpTime = duration;
			Transform t = string.IsNullOrEmpty(name) ? null : transform.Find(name);
			powerUpGo = t != null ? t.gameObject : null;
			if (powerUpGo != null) { powerUpGo.SetActive(true); }

			if (!silent && GetNotifyMgr() != null)
			{
				Hashtable data = new Hashtable();
				data.Add("name", name);
				data.Add("duration", duration);
				GetNotifyMgr().PostNotify(NotifyType.PowerUpChanged, this, data);
			}
		}

		/// <summary>
		/// Clears the power-up: posts PowerUpChanged {"name": "", "duration": 0}, and
		/// PowerUpExpired {"name"} if one was active.
		/// </summary>
		protected void ResetPowerUp()
		{
			string old = powerUpName;
			if (powerUpGo != null) { powerUpGo.SetActive(false); }
			powerUpGo = null;
			powerUpName = string.Empty;
			powerUpTime = 0f;

			NotifyMgr nm = GetNotifyMgr();
			if (nm == null) { return; }
			Hashtable data = new Hashtable();
			data.Add("name", string.Empty);
			data.Add("duration", 0f);
			nm.PostNotify(NotifyType.PowerUpChanged, this, data);
			if (!string.IsNullOrEmpty(old))
			{
				Hashtable expired = new Hashtable();
				expired.Add("name", old);
				nm.PostNotify(NotifyType.PowerUpExpired, this, expired);
			}
		}
		#endregion Power-ups

		#region Notification handlers
		public virtual void OnUIPauseRetry(Notify n)
		{
			SetStop();
			ResetPowerUp();
			prevDistance = GetDistance();
			timeInUse = 0f;
		}

		public virtual void OnUIPauseQuit(Notify n)
		{
			SetStop();
			ResetPowerUp();
		}

		public virtual void OnEnemyKillPlayer(Notify n)
		{
			KillPlayer(n, "enemy");
		}

		/// <summary>Registered for VehicleLaserHitPlayer.</summary>
		public virtual void OnHazardKillPlayer(Notify n)
		{
			KillPlayer(n, "hazard");
		}

		/// <summary>
		/// No kill while shielded, cheating, stopped or already dying, nor when the data's
		/// "gameobject" is not part of this runner. The data's "name" is the cause.
		/// </summary>
		private void KillPlayer(Notify n, string cause)
		{
			if (IsShielded() || IsCheatKeyHeld() || !IsRunStarted() || IsDead() || IsDying()) { return; }
			if (n != null && n.data != null)
			{
				GameObject hit = n.data["gameobject"] as GameObject;
				if (hit != null && hit.GetComponentInParent<RunnerController>() != this) { return; }
				if (n.data["name"] is string) { cause = (string)n.data["name"]; }
			}
			TrackRunDeath(cause);
			SetDying();
		}
		#endregion Notification handlers

		#region Analytics
		/// <summary>Event "run.&lt;char and level&gt;.death.&lt;cause&gt;".</summary>
		public virtual void TrackRunDeath(string cause)
		{
			UserDataMgr udm = GetUserDataMgr();
			Analytics.EventDataBegin();
			Analytics.EventSetName("run." + (udm != null ? udm.GetCurrCharAndLevel() : string.Empty) + ".death." + cause);
			AddCommonEventPayload();
			AddRunStatsPayload();
			Analytics.EventDataEnd();
		}

		protected void AddCommonEventPayload()
		{
			UserDataMgr udm = GetUserDataMgr();
			Analytics.EventAddData("playerlevel", (udm != null ? udm.GetInt("PlayerLevel", 0) : 0).ToString());
			Analytics.EventAddData("plane", plane.ToString());
		}

		protected void AddRunStatsPayload()
		{
			Analytics.EventAddData("distance", GetDistance().ToString());
			Analytics.EventAddData("timeinuse", timeInUse.ToString("F1"));
			Analytics.EventAddData("section", sectionCurrent);
		}

		/// <summary>The current section's coin group (the one GenCoin group the generator kept), or "".</summary>
		protected string GetCurrCoinPrefab()
		{
			List<GameObject> groups = new List<GameObject>();
			Util.GetObjectsWithTag(sectionCurrentGo, "GenCoin", groups, false);
			return groups.Count > 0 ? groups[0].name : string.Empty;
		}

		protected float GetCurrSectionDifficulty()
		{
			DataSection ds = sectionCurrentGo != null ? sectionCurrentGo.GetComponent<DataSection>() : null;
			return ds != null ? ds.GetDiffMin() : 0f;
		}
		#endregion Analytics
	}
}
