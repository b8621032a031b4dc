/*
 * An asset of tunable game values: starting currency, revive costs, level cap and level-up
 * coefficients, difficulty multipliers for running and vehicle sections, robot settings, coin
 * pickup pitch settings, and prize definitions.
 */
using UnityEngine;

namespace LORVINEX
{
    public class DataConstants : ScriptableObject
    {
        #region Start

        public int startingCoins;
        public int startingGems;

        public AudioClip coinCollect;
        public int reviveCostCoins = 500;
        public int reviveCostGems = 500;
        public int coinGroupCompleteBonus = 20;

        #endregion

        #region Levels

        public int levelCap = 32;
        public int levelUpCoeffA = 5;
        public int levelUpCoeffB = 150;
        public int levelUpCoeffC = 800;
        public int levelUpRewardMult = 200;

        #endregion

        #region Difficulty Scaling
        public float diffRunEnemy = 1f;
        public float diffRunPit = 1f;
        public float diffRunHazard = 1f;
        
        public float diffVehEnemy = 1f;
        public float diffVehWall = 1f;
        public float diffVehHazard = 1f;
        #endregion

        public float robotCelebrateDelay = 4f;
        public int robotBaseHP = 100;
        public string nameRobot = "ROBO-V";

        public float coinCollectPitchDelta = 0.1f;
        public float coinCollectPitchMax = 2.0f;
        public int coinCollectSourceCount = 5;

        public PrizeData fbConnect = new PrizeData();
        /// <summary>
        /// Eight prize slots by default, with a separate prize for connecting to Facebook.
        /// </summary>
        public PrizeData[] prizes = new PrizeData[8];
    }
}
