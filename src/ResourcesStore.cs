using System;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The store's items, loaded from Resources/Store: IAP_Coins and Gems are bought with real
	/// money, Convert trades gems for coins in the game.
	/// </summary>
	public class ResourcesStore : ScriptableObject
	{
		public enum Type
		{
			Gems,
			Convert,
			IAP_Coins,
		}

		[Serializable]
		public class Info
		{
			public string idIAP;
			public Type type;
			public int numGems;
			public int numCoins;
		}

		public Info[] infos = new Info[0];
	}
}
