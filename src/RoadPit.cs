/*
 * Acts as a pit hazard on trigger and collision contact, enter and stay alike: touching the player
 * posts a kill-player notification, an Enemy posts a kill-enemy notification carrying that object,
 * and an object with CivilianMovement is just deactivated.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class RoadPit : ALTBehaviour
	{
		private void CheckCollision(Collider2D other)
		{
			GameObject goPlayer = GameMgr.Instance.GetPlayerGO();
			// With no player object, nothing is handled at all, enemies and civilians included.
			if (goPlayer == null)
				return;

			// Collide with player
			if (other.gameObject == goPlayer)
			{
				NotifyMgr notifyMgr = GetNotifyMgr();
				if (notifyMgr != null)
				{
					Hashtable data = new Hashtable();
					data.Add("name", gameObject.name);
					data.Add("gameobject", gameObject);
					notifyMgr.PostNotify(NotifyType.RunPitKillPlayer, this, data);
				}
			}
			else
			{
				// Civilians have no logic, so they are simply disabled
				NotifyMgr notifyMgr = GetNotifyMgr();
				// Without a notification manager even civilians are left untouched, though their
				// branch posts nothing.
				if (notifyMgr == null)
					return;
				
				Enemy e = other.gameObject.GetComponent<Enemy>();
				if (e != null)
				{
					Hashtable data = new Hashtable();
					data.Add("gameobject", other.gameObject);
					notifyMgr.PostNotify(NotifyType.RunPitKillEnemy, this, data);
				} else {
					CivilianMovement cm = other.gameObject.GetComponent<CivilianMovement>();
					if (cm != null)
					{
						cm.gameObject.SetActive(false);
					}
				}
			}
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			CheckCollision(other);
		}
		
		/// <summary>
		/// Stay callbacks repeat the check while contact lasts, so one contact can post several
		/// notifications.
		/// </summary>
		private void OnTriggerStay2D(Collider2D other)
		{
			CheckCollision(other);
		}

		private void OnCollisionEnter2D(Collision2D other)
		{
			CheckCollision(other.collider);
		}
		
		private void OnCollisionStay2D(Collision2D other)
		{
			CheckCollision(other.collider);
		}
	};
}
