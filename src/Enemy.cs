using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// An enemy of the run. OnDeath removes it.
	/// </summary>
	public class Enemy : ALTBehaviour
	{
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
