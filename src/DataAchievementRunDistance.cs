/*
 * Completes once the player's RunnerController reports a distance at or above targetDistance. The
 * check runs every frame while Started, and the distance and target are copied into the debug
 * values.
 */
using UnityEngine;
using LORVINEX;

namespace LORVINEX
{
    public class DataAchievementRunDistance : DataAchievement
    {
        public int targetDistance = 100;

        // Update is called once per frame
        void Update()
        {
            if (this.state != AchievementState.Started)
                return;

            this.debugTargetValue = this.targetDistance;
            GameObject go = GameMgr.Instance.GetPlayerGO();
            // With no player object or no controller yet, nothing is checked this frame.
            if (go == null)
                return;

            RunnerController rc = go.GetComponent<RunnerController>();
            if (rc == null)
                return;

            this.debugTrackValue = rc.GetDistance();
            if (this.debugTrackValue >= this.targetDistance)
            {
                this.SetState(AchievementState.Completed);
            }
        }
    }
}
