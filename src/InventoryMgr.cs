namespace LORVINEX
{
	/// <summary>
	/// Items the player owns, by store id, kept in user data as "Inventory.&lt;id&gt;" = 1.
	/// </summary>
	public class InventoryMgr
	{
		private const string KEY_PREFIX = "Inventory.";
		private const string COIN_DOUBLER = "com.altitude.lorvinex.coindoubler";
		private const string RUN_DISTANCE_MOD = "com.altitude.lorvinex.rundistancemod";

		public void AddItem(string id)
		{
			GameMgr.GetUDM().SetInt(KEY_PREFIX + id, 1);
		}

		public bool HaveCoinDoubler()
		{
			return HasItem(COIN_DOUBLER);
		}

		/// <summary>
		/// True when the player owns the run distance mod and the fight has a distance bonus for
		/// it to apply.
		/// </summary>
		public bool HasRunDistanceMod(DataRobotFight fight)
		{
			return fight != null && fight.bonusDistanceModifier != 0 && HasItem(RUN_DISTANCE_MOD);
		}

		private bool HasItem(string id)
		{
			return GameMgr.GetUDM().GetInt(KEY_PREFIX + id, 0) == 1;
		}
	}
}
