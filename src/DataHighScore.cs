/*
 * An asset with a pool of offline score entries (name, portrait and spawn chance) and settings for
 * generating offline scores every so many meters, varied up or down by a set amount.
 */
using System;
using UnityEngine;

namespace LORVINEX
{
    public class DataHighScore : ScriptableObject
    {
        [Serializable]
        public class OfflineScoreInfo
        {
            public string playerName;
            public UIAtlas playerPortraitAtlas;
            public string playerPortraitName;
            [Range(0, 1)]
            public float chanceSpawnPercent = 1f;

            private float currChanceSpawn = 1f;
        }

        [Header("Generate Pool")]
        public OfflineScoreInfo[] infoPool;

        [Tooltip("How often in meters new info will be generated (every x meters)")]
        public int offlineScoreGenInterval = 500;
        [Tooltip("generated score will be plus/minus this value")]
        public int scoreGenVariance = 50;   
    }
}
