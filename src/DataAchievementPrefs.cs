/*
 * An achievement completed by watching a stored integer instead of counting notifications. When it
 * starts, it saves the watched key's current value as a baseline. Every frame while Started, it
 * compares the current value with targetValue plus that baseline, using the chosen operator, and
 * completes on a match.
 */
using UnityEngine;
using LORVINEX;

namespace LORVINEX
{
    public class DataAchievementPrefs : DataAchievement
    {
        public string prefsName;
        public Compare compare;
        public enum Compare
        {
            Equal,
            LessThan,
            LessThanEqual,
            GreaterThan,
            GreaterThanEqual,
        }

        public int targetValue;
        

        /// <summary>
        /// Key holding the watched value captured when the achievement started.
        /// </summary>
        string GetPrefsNameStartVal()
        {
            return this.GetPrefsName() + ".StartValue";
        }

        protected override void OnStateStart()
        {
            base.OnStateStart();
            // If the watched key does not exist yet, no baseline is saved at start.
            if (!GameMgr.GetUDM().HasKey(prefsName))
                return;

            GameMgr.GetUDM().SetInt(GetPrefsNameStartVal(), GameMgr.GetUDM().GetInt(prefsName));
        }

        // Update is called once per frame
        void Update()
        {
            if (this.state != AchievementState.Started)
                return;

            if (string.IsNullOrEmpty(this.prefsName))
                return;

            if (!GameMgr.GetUDM().HasKey(prefsName))
                return;

            int passPoint = GameMgr.GetUDM().GetInt(GetPrefsNameStartVal());
            int currVal = GameMgr.GetUDM().GetInt(prefsName);
            // Example: baseline 20, targetValue 10 and GreaterThanEqual complete once the watched
            // value reaches 30.
            int targetVal = this.targetValue + passPoint;

            this.debugTrackValue = currVal;
            this.debugTargetValue = targetVal;

            switch (this.compare)
            {
                case Compare.Equal:
                    if (currVal == targetVal)
                        this.SetState(AchievementState.Completed);
                    break;
                case Compare.LessThan:
                    if (currVal < targetVal)
                        this.SetState(AchievementState.Completed);
                    break;
                case Compare.LessThanEqual:
                    if (currVal <= targetVal)
                        this.SetState(AchievementState.Completed);
                    break;
                case Compare.GreaterThan:
                    if (currVal > targetVal)
                        this.SetState(AchievementState.Completed);
                    break;
                case Compare.GreaterThanEqual:
                    if (currVal >= targetVal)
                        this.SetState(AchievementState.Completed);
                    break;
            }
        }
    }
}
