using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// An enemy of the run. Touching a runner kills it (unless shielded), except that a ground
	/// runner landing on top stomps the enemy and bounces; on the vehicle the touch is also posted
	/// as VehicleEnemyKillPlayer. A pit (RunPitKillEnemy), a laser hit (VehicleLaserHitEnemy) or OnDeath
	/// removes it.
	/// </summary>
	public class Enemy : ALTBehaviour
	{
		void OnEnable()
		{
			if (GetNotifyMgr() != null)
			{
				GetNotifyMgr().AddListener(NotifyType.RunPitKillEnemy, OnPitKillEnemy);
				GetNotifyMgr().AddListener(NotifyType.VehicleLaserHitEnemy, OnPitKillEnemy);
			}
		}

		void OnDisable()
		{
			if (GetNotifyMgr() != null)
			{
				GetNotifyMgr().RemoveListener(NotifyType.RunPitKillEnemy, OnPitKillEnemy);
				GetNotifyMgr().RemoveListener(NotifyType.VehicleLaserHitEnemy, OnPitKillEnemy);
			}
		}

		void OnCollisionEnter2D(Collision2D col)
		{
			RunnerController rc = col.collider.GetComponentInParent<RunnerController>();
			if (rc == null || GetNotifyMgr() == null)
			{
				return;
			}

			if (rc is RunnerGround && col.collider.bounds.min.y >= GetComponent<Collider2D>().bounds.center.y)
			{
				GetNotifyMgr().PostNotify(NotifyType.RunPlayerJumpOverEnemy, this);
				OnDeath(true);
				return;
			}

			Hashtable data = new Hashtable();
			data.Add("gameobject", rc.gameObject);
			data.Add("name", gameObject.name);
			Notify n = new Notify();
			n.sender = this;
			n.data = data;
			rc.OnEnemyKillPlayer(n);
			if (rc is RunnerSky)
			{
				GetNotifyMgr().PostNotify(NotifyType.VehicleEnemyKillPlayer, this, data);
			}
		}

		private void OnPitKillEnemy(Notify n)
		{
			if (n.data["gameobject"] as GameObject == gameObject)
			{
				OnDeath();
			}
		}

		/// <summary>The flag is true when a weapon killed it (sword or head start).</summary>
		public void OnDeath(bool killed = false)
		{
			Destroy(gameObject);
		}

		public static void TrackDeath(string enemyName, string cause)
		{
			TrackDeath(enemyName, string.Empty, cause);
		}

		/// <summary>Event "enemy.&lt;name&gt;.death.&lt;cause&gt;" with the killer.</summary>
		public static void TrackDeath(string enemyName, string killer, string cause)
		{
			Analytics.EventDataBegin();
			Analytics.EventSetName("enemy." + enemyName + ".death." + cause);
			Analytics.EventAddData("killer", killer);
			Analytics.EventDataEnd();
		}
	}
}
