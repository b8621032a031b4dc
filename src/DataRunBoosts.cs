/*
 * Defines the run boost catalogue, where each boost has a logic type such as revive or head start,
 * plus its tuning values. Prices come from the "BoostPrices" remote resource, keyed by the logic
 * type's name, so run boosts and robot boosts share one attribute table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Swrve;
using Swrve.ResourceManager;

using UnityEngine;

namespace LORVINEX
{
    [Serializable]
    public class DataRunBoosts : ScriptableObject
    {
        /// <summary>
        /// The numbers are explicit so that serialized assets keep their meaning if entries are
        /// reordered.
        /// </summary>
        public enum LogicType
        {
            Revive = 0,
            HeadStart = 1,
            PowerUpDist = 2,
            PowerUpTime = 3,
        }

        [Serializable]
        public class Info
        {
            [Header ("User stuff")]
            [SerializeField]
            private string locName;

            [SerializeField]
            private string locDesc;

            public string icon;
            public UIAtlas iconAtlas;
            public string iconHUD;
            public UIAtlas iconAtlasHUD;

            public int costCoins;

            public int costGems;

            [Header ("Logic")]
            public DataRunBoosts.LogicType logic;
            public RunnerPlane plane;
            public float distance;
            public float mult;

            public int count;

            public string GetLocName ()
            {
                return Util.GetLoc (locName);
            }

            public string GetLocDesc ()
            {
                return Util.GetLoc (locDesc);
            }

            /// <summary>
            /// logic.ToString() gives the enum member name, so LogicType.Revive looks up the key
            /// "Revive".
            /// </summary>
            public int GetCostCoins ()
            {
                return GetRunBoostPrice (PrizeType.Coins, logic.ToString (), costCoins);
            }

            public int GetCostGems ()
            {
                return GetRunBoostPrice (PrizeType.Gems, logic.ToString (), costGems);
            }
        }

        /// <summary>
        /// List of run boosts
        /// </summary>
        public List<Info> itemSet = new List<Info> ();

        /// <summary>
        /// The entry gives the gem price first and the coin price second. For example, "10,500"
        /// gives 10 gems or 500 coins. Any exception is logged and the inspector cost is returned
        /// instead.
        /// </summary>
        private static int GetRunBoostPrice (PrizeType prizeType, string propertyName, int defaultValue)
        {
            int retVal = defaultValue;

            string resourceKey = "BoostPrices";
            try {
                var resManager = SwrveComponent.Instance.SDK.ResourceManager;
                var resource = resManager.GetResource (resourceKey);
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
