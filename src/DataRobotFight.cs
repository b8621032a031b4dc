/*
 * Holds the inspector setup for a single kaiju fight: display sprites and texts, comic indices,
 * the player's attack loadout, the reward card, and run distance settings. The behaviour has no
 * logic of its own.
 */
#region


using UnityEngine;

#endregion

namespace LORVINEX
{
    public class DataRobotFight : MonoBehaviour
    {
        public string
            kaijuName;

        public InfoKaiju
            info;

        public InfoClip
            clipTitleCard;

        public string
            spriteChibi = string.Empty;

        public string
            spriteBig = string.Empty;

        public string
            textLose = string.Empty;

        public string
            textWin = string.Empty;

        public string
            theme = string.Empty;

        public string
            kaijuTitleCard;

        /// <summary>
        /// Defaults to 1.
        /// </summary>
        public int playerLevel = 1;
        public int fightLevel;
        public int comicsIntro;
        public int comicsWin;
        public int comicsLose;
        public WorldCity city;
        public int dataRunIndex;

        [Tooltip ("Name of attack to reward (i.e. _AttackSPunch1)")]
        public string
            rewardCardName;

        public bool showLoadout = true;

        [Tooltip ("Names of player attacks (i.e. _AttackSPunch1)")]
        public string[] fixedPlayerAttacksName;

        /// <summary>
        /// Defaults to 500, while the bonus modifier below defaults to -200.
        /// </summary>
        [Tooltip ("Minimum run distance to get to the kaiju")]
        public int baseRunDistanceTarget = 500;

        [Tooltip ("This value is added to the final run distance ")]
        public int bonusDistanceModifier = -200; // negative because it needs to reduce the distance
    }
}
