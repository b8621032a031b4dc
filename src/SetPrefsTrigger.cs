/*
 * The first time the player's own collider enters this trigger, intValue is written to the prefs
 * key prefsName; later entries do nothing.
 */
namespace LORVINEX
{
	using UnityEngine;

		
	public class SetPrefsTrigger : ALTBehaviour
	{
		public string prefsName = string.Empty;
		public int intValue = 0;
		private bool isTriggered = false;
		
		
		void Start()
		{
			Init();
		}
		
		
		void Init()
		{
			isTriggered = false;
		}
		
		
		void OnTriggerEnter2D(Collider2D other)
		{
			if (isTriggered == true) {
				return;
			}

			GameObject go = GameMgr.Instance.GetPlayerGO();
			if (go == null) {
				return;
			}

			// Other colliders, or a missing player, leave the trigger armed.
			if (other.gameObject != go) {
				return;
			}

			GameMgr.GetUDM().SetInt(prefsName, intValue);
			
			isTriggered = true;
		}
	}
}
