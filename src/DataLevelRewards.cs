/*
 * Holds the level-up rewards as a ScriptableObject, kept in order of required level and linked as
 * a chain. When the asset is enabled, OnEnable sorts infoSet by level requirement and points each
 * entry at its neighbours through prevReward and nextReward. UpdateSwrveDataLevelRewards can then
 * overwrite each entry's name, description, type and value from a remote Swrve resource, matching
 * entries by their position in the sorted list. RewardInfo carries the shared reward fields and is
 * also reused by the screenshot rewards.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

using Swrve;
using Swrve.ResourceManager;

using UnityEngine;

#endregion

namespace LORVINEX
{
    /// <summary>
    /// Class for holding list of LevelRewards
    /// </summary>
    [Serializable]
    public class DataLevelRewards : ScriptableObject
    {
        public List<Info> infoSet = new List<Info> ();

        public DataLevelRewards ()
        {
        }

        /// <summary>
        /// Runs when the asset loads, so the list order and links hold before anything reads them.
        /// OrderBy is stable, so entries with the same level requirement keep their serialized
        /// order.
        /// </summary>
        void OnEnable ()
        {
            // sort by level our info
            infoSet = infoSet.OrderBy (i => i.GetLevelReq ()).ToList ();
            // The first entry gets no prevReward and the last gets no nextReward. For three
            // entries, entry 1 links back to 0 and forward to 2.
            for (int i = 0; i < infoSet.Count; ++i) {
                Util.LogDebug (infoSet [i].GetLocName ());
                if (i - 1 >= 0) {
                    infoSet [i].prevReward = infoSet [i - 1];
                }
                if (i + 1 < infoSet.Count) {
                    infoSet [i].nextReward = infoSet [i + 1];
                }
            }
        }

        /// <summary>
        /// Patches entries in place from the resource's attributes. Entries with no matching key
        /// keep their serialized values, and nothing changes if the resource manager or the
        /// resource is missing.
        /// </summary>
        public void UpdateSwrveDataLevelRewards ()
        {
            string configId = "DataLevelRewards.3";
            SwrveResourceManager swrveResourceManager = SwrveComponent.Instance.SDK.ResourceManager;
            SwrveResource resource = swrveResourceManager != null ? swrveResourceManager.GetResource (configId) : null;

            // With RemoveEmptyEntries, empty pieces are dropped, so "Name,Desc,0,50" and
            // "Name,,Desc,0,50" both give the four fields Name, Desc, 0 and 50.
            String[] delimiter = {
                ",",
                "\n"
            };

            if (swrveResourceManager == null || resource == null)
                return;

            // Keys are 1-based, padded to two digits, and map to list index i - 1. For example, i
            // = 3 gives key "03" for infoSet[2], and i = 12 gives "12".
            for (int i = 1; i <= infoSet.Count; i++) {
                string key = i.ToString ();
                if (i < 10) {
                    key = "0" + key;
                }

                if (resource.Attributes.ContainsKey (key)) {
                    var val = resource.Attributes [key];
                    var fields = val.Split (delimiter, StringSplitOptions.RemoveEmptyEntries);
                    var _locName = fields [0];
                    var _locDesc = fields [1];
                    // The third field is the numeric enum value, so "1" becomes RewardType.Coins.
                    RewardType _rewardType = (RewardType)int.Parse (fields [2]);
                    var _rewardValue = fields [3];

                    infoSet [i - 1].SetLocName (_locName);
                    infoSet [i - 1].SetLocDesc (_locDesc);
                    infoSet [i - 1].SetRewardType (_rewardType);
                    infoSet [i - 1].SetRewardValue (_rewardValue);
                }
            }
        }

        /// <summary>
        /// Base reward data, extended by both the level and the screenshot reward lists. The
        /// getters for name and description return localized text, while the setters store raw
        /// keys.
        /// </summary>
        public class RewardInfo
        {
            [SerializeField]
            protected string
                locName;

            [SerializeField]
            protected string
                locDesc;

            [SerializeField]
            protected string
                icon;

            [SerializeField]
            protected UIAtlas
                atlas;

            [SerializeField]
            protected RewardType
                rewardType;

            [SerializeField]
            protected string
                rewardValue;

            public string GetLocName ()
            {
                // locName holds a localization key, resolved here through Util.GetLoc at each
                // call.
                return Util.GetLoc (locName);
            }

            public string GetLocDesc ()
            {
                return Util.GetLoc (locDesc);
            }

            public void SetLocName (string newVal)
            {
                locName = newVal;
            }

            public void SetLocDesc (string newVal)
            {
                locDesc = newVal;
            }

            public void SetRewardType (RewardType newVal)
            {
                rewardType = newVal;
            }

            public void SetRewardValue (string newVal)
            {
                rewardValue = newVal;
            }

            public UIAtlas GetAtlas ()
            {
                return atlas;
            }

            public string GetIcon ()
            {
                return icon;
            }

            public RewardType GetRewardType ()
            {
                return rewardType;
            }

            public string GetRewardValue ()
            {
                return rewardValue;
            }

            public void Obtain ()
            {
            }
        }

        [Serializable]
        public class Info : RewardInfo
        {
            [SerializeField]
            private int
                levelReq = 1;

            [SerializeField]
            private bool
                isMilestone = false;

            /// <summary>
            /// Set only by OnEnable after sorting, so these reflect level order rather than
            /// inspector order.
            /// </summary>
            public Info prevReward;
            public Info nextReward;

            public Info ()
            {
            }

            public int GetLevelReq ()
            {
                return levelReq;
            }

            public bool IsMilestone ()
            {
                return isMilestone;
            }
        }

        /// <summary>
        /// The explicit values matter because the remote config stores the reward type as this
        /// integer.
        /// </summary>
        public enum RewardType
        {
            Gems = 0,
            Coins = 1,
            RobotHP = 2,
            RobotDamage = 3,
            RobotSkill = 4,
            StoreItem = 5,
            RunDistanceMod = 6,
        }
    }
}
