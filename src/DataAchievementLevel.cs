/*
 * At Start, copies its playerLevel onto every DataAchievement below it. Those achievements then
 * count only while the saved player level equals that value.
 */
using UnityEngine;

namespace LORVINEX
{
    public class DataAchievementLevel : ALTBehaviour
    {
        public int playerLevel;

        // Use this for initialization
        void Start()
        {
            DataAchievement[] das = this.GetComponentsInChildren<DataAchievement>();
            foreach (DataAchievement da in das)
            {
                da.playerLevel = this.playerLevel;
            }
        }
    }
}
