/*
 * At start, sets the analytics component's game id, API key and user id (the device's unique
 * identifier), if an instance exists.
 */
using UnityEngine;

namespace LORVINEX
{
	public class GameConfig : MonoBehaviour
	{
		public GameConfig ()
		{

		}

		private void Start()
		{
			Debug.Log ("GameConfig::Start");
			// Swrve analytics
			SwrveComponent ssRef = SwrveComponent.Instance;

			if(ssRef != null)
			{
				ssRef.GameId = 0;
				ssRef.ApiKey = "YOUR_SWRVE_API_KEY";
			}

			if(ssRef != null)
			{
				ssRef.Config.UserId = SystemInfo.deviceUniqueIdentifier;
			}
		}
	}
}
