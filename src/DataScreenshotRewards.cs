/*
 * Stores screenshot rewards. Each entry reuses the shared reward fields and adds the number of
 * shares it requires. The list is kept as serialized, with no sorting, linking or remote update.
 */
#region

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

namespace LORVINEX
{
    /// <summary>
    /// Class for holding list of ScreenshotRewards
    /// </summary>
    [Serializable]
    public class DataScreenshotRewards : ScriptableObject
    {
        public List<Info> infoSet = new List<Info> ();

        [Serializable]
        public class Info : DataLevelRewards.RewardInfo
        {
            [SerializeField]
            private int
                shareRequirement;

            public int GetShareReq ()
            {
                return shareRequirement;
            }
        }
    }
}
