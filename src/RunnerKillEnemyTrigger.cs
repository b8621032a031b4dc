/*
 * When a collider on the Enemy layer enters this trigger, its Enemy component (if it has one) is
 * killed and the optional clip plays. RunSwordKillEnemy is then posted with the collider's object
 * name, even when that object had no Enemy component.
 */
namespace LORVINEX
{

	using System.Collections;

	using UnityEngine;

		
	public class RunnerKillEnemyTrigger : ALTBehaviour
	{
		public InfoClip clipTrigger;

		void OnTriggerEnter2D(Collider2D col)
		{
			int layerEnemy = LayerMask.NameToLayer("Enemy");
			if (col.gameObject.layer == layerEnemy) {
				GameObject go = col.gameObject;
				Enemy e = go.GetComponent<Enemy>();
				if ((bool)e) {
					e.OnDeath(true);
				}

				if (GetAudioMgr() != null) {
					if (clipTrigger != null && clipTrigger.clip != null) {
						GetAudioMgr().PlaySFX(clipTrigger.clip, clipTrigger.volume);
					}
				}

				// Send notification
				Hashtable param =  new Hashtable();
				param["name"] = col.gameObject.name;

				NotifyMgr nm = GetNotifyMgr();
				if (nm != null) {
					nm.PostNotify(NotifyType.RunSwordKillEnemy, this, param);
				}
			}
		}
	}
}
