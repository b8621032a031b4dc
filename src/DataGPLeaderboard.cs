/*
 * Maps each WorldCity to a Google Play leaderboard ID, loaded on first use from the GPLeaderboard
 * resource.
 */
using System;
using UnityEngine;
using LORVINEX;

namespace LORVINEX
{
    public class DataGPLeaderboard : ScriptableObject 
    {
        [Serializable]
        public class Level
        {
            public WorldCity city;
            [Tooltip("ID for google play leaderboard")]
            public string id;
        }
        public LORVINEX.DataGPLeaderboard.Level[] levels;
        
        static DataGPLeaderboard instance = null;
        /// <summary>
        /// Caches the first successful load; if Resources.Load returns null, the next call tries
        /// again.
        /// </summary>
        public static DataGPLeaderboard GetInstance()
        {
            if (instance == null)
                instance = Resources.Load<DataGPLeaderboard>("GPLeaderboard");
            return instance;
        }
    }
}
