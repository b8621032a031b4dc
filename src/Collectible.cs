using System.Collections;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A pickup of the run, collected once by a live runner touching it, then hidden. Coins (a value
	/// above 0) add to the run's CurrentCoins and to TotalCoins alike; a power-up (a duration above 0)
	/// posts PowerUpCollect {"name", "duration"}; any other item (ItemVehicle, ...) posts
	/// RunCollectItem {"name"}. The name is the object's, without "(Clone)".
	/// </summary>
	public class Collectible : ALTBehaviour
	{
		public int coins;
		public float duration;

		void OnTriggerEnter2D(Collider2D other)
		{
			RunnerController rc = other.GetComponentInParent<RunnerController>();
			if (!gameObject.activeSelf || rc == null || rc.IsDead() || rc.IsDying() || GetNotifyMgr() == null)
			{
				return;
			}
			gameObject.SetActive(false);
			if (coins > 0)
			{
				UserDataMgr.AddToPrefsInt("CurrentCoins", coins);
				UserDataMgr.AddToPrefsInt("TotalCoins", coins);
				return;
			}

			Hashtable data = new Hashtable();
			data.Add("name", name.Replace("(Clone)", string.Empty));
			if (duration > 0f)
			{
				data.Add("duration", duration);
				GetNotifyMgr().PostNotify(NotifyType.PowerUpCollect, this, data);
			}
			else
			{
				GetNotifyMgr().PostNotify(NotifyType.RunCollectItem, this, data);
			}
		}
	}
}
