/*
 * Stores the robot boost catalogue as a ScriptableObject. Prices come from the shared
 * "BoostPrices" remote resource, looked up by each boost's effect name, and fall back to the
 * inspector costs when no price is found.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Swrve;
using Swrve.ResourceManager;

namespace LORVINEX
{
    public class DataRobotBoosts : ScriptableObject
    {
        [Serializable]
        public class Info
        {
            [SerializeField]
            protected string
                locName;

            [SerializeField]
            protected string
                locDesc;

            [SerializeField]
            protected int
                costCoins;

            [SerializeField]
            protected int
                costGems;

            public string
                icon;

            public UIAtlas
                iconAtlas;

            public string
                iconHUD;

            public UIAtlas
                iconAtlasHUD;

            [SerializeField]
            protected string
                effectName;

            public string GetEffectName ()
            {
                return effectName;
            }

            public string GetLocName ()
            {
                return Util.GetLoc (locName);
            }

            public string GetLocDesc ()
            {
                return Util.GetLoc (locDesc);
            }

            /// <summary>
            /// Uses the same lookup as GetCostGems but reads the second field of the price entry.
            /// </summary>
            public int GetCostCoins ()
            {
                return GetRobotBoostPrice (PrizeType.Coins, GetEffectName (), costCoins);
            }

            public int GetCostGems ()
            {
                return GetRobotBoostPrice (PrizeType.Gems, GetEffectName (), costGems);
            }
        }

        public List<Info>
            itemSet = new List<Info> ();

        /// <summary>
        /// The attribute is expected to hold the gem price first and the coin price second. For
        /// example, "5, 200" gives 5 gems or 200 coins. Any exception, such as a missing SDK or
        /// resource, is logged and the default is kept. A prize type other than Gems or Coins also
        /// returns the default.
        /// </summary>
        private static int GetRobotBoostPrice (PrizeType prizeType, string propertyName, int defaultValue)
        {
            int retVal = defaultValue;

            string resourceKey = "BoostPrices";
            try {
                var resManager = SwrveComponent.Instance.SDK.ResourceManager;
                var resource = resManager.GetResource (resourceKey);
                // Spaces, commas and newlines all split the entry, and empty pieces are dropped.
                string[] delimiter = { " ", ",", "\n" };

                if (resource.Attributes.ContainsKey (propertyName)) {
                    var val = resource.Attributes [propertyName];
                    var fields = val.Split (delimiter, StringSplitOptions.RemoveEmptyEntries);

                    switch (prizeType) {
                    case PrizeType.Gems:
                        retVal = int.Parse (fields [0]);
                        break;
                    case PrizeType.Coins:
                        retVal = int.Parse (fields [1]);
                        break;
                    }
                }
            } catch (System.Exception ex) {
                Debug.LogError ("Something went wrong trying to get boost prices from Swrve :" + ex.ToString ());
            }

            return retVal;
        }
    }
}
