/*
 * Keeps one achievement's progress, driven by notifications and saved in the user data manager.
 * Each condition pairs a notification type with a role (Start, Track or Reset) and a target count.
 * Matching notifications add to per-condition counters stored under keys built from the game
 * object's name. Start conditions move the state from None to Started, Track counters complete it
 * once one reaches its count, and Reset counters return it to None and zero every counter. Start
 * loads the saved state and timing, subscribes the listeners and registers with the achievement
 * manager, and completion posts a notification and reports to Google Play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
    public class DataAchievement : ALTBehaviour
    {
        [SerializeField]
        string description;

        /// <summary>
        /// -1 accepts any player level; any other value makes IsLevelValid pass only while the
        /// saved PlayerLevel equals it exactly. DataAchievementLevel overwrites this from a parent
        /// object.
        /// </summary>
        [HideInInspector]
        public int playerLevel = -1;

        /// <summary>
        /// When set, completion skips posting AchievementComplete, but it still saves finish data
        /// and reports to Google Play.
        /// </summary>
        public bool hidden;

        [SerializeField]
        public string googlePlayAchieveID;

        /// <summary>
        /// Saved under "&lt;name&gt;.State" by SetState and restored in Start.
        /// </summary>
        public AchievementState state;
        /// <summary>
        /// Last known progress and target, shown by GetDebugString; the target is also the number
        /// put into the localized description.
        /// </summary>
        public int debugTrackValue;
        public int debugTargetValue;
        /// <summary>
        /// Entries whose notify is Null are skipped by every loop except ResetData, which also
        /// zeroes their counters.
        /// </summary>
        public AchievementCondition[] conditions = new AchievementCondition[1];

        /// <summary>
        /// Stops registration from happening twice when Start runs again through NotifyResetPrefs.
        /// </summary>
        bool isRegistered = false;

        /// <summary>
        /// Time since level-up when the achievement started and finished, read through the current
        /// game state.
        /// </summary>
        float timeStarted = 0;
        float timeFinished = 0;

        /// <summary>
        /// Value of RunsSinceLevelUp at start, and the number of runs between start and completion.
        /// </summary>
        int runCountWhenStarted = 0;
        int runFinished = 0;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it leaves one
        /// Track condition with no notification and a target of 1.
        /// </summary>
        void Reset()
        {
            this.conditions = new AchievementCondition[1];
            this.conditions[0].notify = NotifyType.Null;
            this.conditions[0].type = AchievementCondType.Track;
            this.conditions[0].count = 1;
        }

        // Use this for initialization
        void Start()
        {
            UserDataMgr udm = GameMgr.GetUDM();
            if (udm == null)
            {
                Util.LogWarning("UserDataMgr is null! wtf!");
                return;
            }

            // Extra per-achievement keys for start and finish timing, all prefixed with the game
            // object name.
            string prefsTimeStarted = this.GetPrefsName() + "_TimeStarted";
            string prefsCountStarted = this.GetPrefsName() + "_StartingRunCount";
            string prefsTimeFinish = this.GetPrefsName() + "_TimeFinish";
            string prefsRunFinish = this.GetPrefsName() + "_RunFinish";

            List<string> prefsKeys = new List<string>();
            prefsKeys.Add(this.GetPrefsNameState());
            prefsKeys.Add(prefsTimeStarted);
            prefsKeys.Add(prefsCountStarted);
            prefsKeys.Add(prefsTimeFinish);
            prefsKeys.Add(prefsRunFinish);

            foreach (AchievementCondition ac in this.conditions)
                prefsKeys.Add(this.GetPrefsNameCondition(ac));

            // MigratePlayerPrefsKey is called only for keys the store does not already hold, so
            // existing entries are left as they are.
            foreach(string key in prefsKeys)
            {
                if (udm.HasKey(key))
                    continue;

                udm.MigratePlayerPrefsKey(key);
            }

            // A saved state takes priority. Only when none is saved and the level matches does the
            // achievement try to auto-start.
            if (udm.HasKey(this.GetPrefsNameState()))
            {
                this.state = (AchievementState)udm.GetInt(GetPrefsNameState(), (int)AchievementState.None);
            }
            else if (this.IsLevelValid())
            {
                this.StartIfNoStartConditions();
            }

            // Read after the state branch, so values saved by OnStateStart during an auto-start
            // are picked up here.
            this.timeStarted = udm.GetFloat(prefsTimeStarted);
            this.runCountWhenStarted = udm.GetInt(prefsCountStarted);

            // Finish timing is loaded only for completed achievements; otherwise it stays 0.
            if (this.state == AchievementState.Completed)
            {
                this.timeFinished = udm.GetFloat(prefsTimeFinish);
                this.runFinished = udm.GetInt(prefsRunFinish);
            }

            this.AddListeners();

            // Registration needs an achievement manager. Without one nothing is registered, and a
            // later Start call can try again.
            if (this.GetAchievementMgr() != null && !this.isRegistered)
            {
                this.isRegistered = true;
                this.GetAchievementMgr().Register(this);
            }

            // Seeds the debug values from the first Track condition that has a notification. Later
            // Track conditions are not shown.
            foreach (AchievementCondition ac in this.conditions)
            {
                if (ac.notify == NotifyType.Null)
                    continue;

                if (ac.type != AchievementCondType.Track)
                    continue;

                string prefsName = GetPrefsNameCondition(ac);
                this.debugTrackValue = udm.GetInt(prefsName, 0);
                this.debugTargetValue = ac.count;

                break;
            }
        }

        void Update()
        {

        }

        void OnEnable()
        {
            this.AddListeners();
        }

        /// <summary>
        /// Listeners come off on disable and go back on in OnEnable, so a re-enabled object is
        /// subscribed again.
        /// </summary>
        void OnDisable()
        {
            this.RemoveListeners();
        }

        /// <summary>
        /// A Start condition counts only if it has a notification and a nonzero count. For example,
        /// a single Start condition with count 0 is ignored, so the state becomes Started at once.
        /// </summary>
        public void StartIfNoStartConditions()
        {
            bool startingConditionFound = false;

            foreach (AchievementCondition ac in this.conditions)
            {
                if (ac.notify == NotifyType.Null)
                    continue;

                if (ac.type != AchievementCondType.Start)
                    continue;

                if (ac.count == 0)
                    continue;

                startingConditionFound = true;
                break;
            }

            if (!startingConditionFound)
            {
                this.SetState(AchievementState.Started);
                // Writes the state again even when SetState returned early because the state was
                // already Started.
                GameMgr.GetUDM().SetInt(GetPrefsNameState(), (int)this.state);
            }
        }

        public bool IsCompleted()
        {
            if (this.state == AchievementState.Completed)
                return true;

            return false;
        }

        public bool IsLevelValid()
        {
            if (this.playerLevel == -1)
                return true;

            // Exact match only: a player above or below playerLevel fails the check.
            if (this.playerLevel == GameMgr.GetUDM().GetInt("PlayerLevel"))
                return true;

            return false;
        }

        public bool IsActive()
        {
            if (this.state == AchievementState.Started)
                return true;
            return false;
        }

        /// <summary>
        /// Each condition is subscribed by its role; a condition of any other type gets no
        /// condition listener. The three global listeners at the end are added for every
        /// achievement. debugTargetValue ends up as the count of the last Track condition.
        /// </summary>
        void AddListeners()
        {
            NotifyMgr nm = this.GetNotifyMgr();
            if (nm == null)
                return;
            foreach (AchievementCondition ac in this.conditions)
            {
                if (ac.notify == NotifyType.Null)
                    continue;

                switch (ac.type)
                {
                    case AchievementCondType.Start:
                        nm.AddListener(ac.notify, this.NotifyStart);
                        break;
                    case AchievementCondType.Track:
                        nm.AddListener(ac.notify, this.NotifyTrack);
                        this.debugTargetValue = ac.count;
                        break;
                    case AchievementCondType.Reset:
                        nm.AddListener(ac.notify, this.NotifyReset);
                        break;

                }
            }
            nm.AddListener(NotifyType.PlayerPrefsReset, this.NotifyResetPrefs);
            nm.AddListener(NotifyType.PlayerLevelUp, this.NotifyLevelUp);
            nm.AddListener(NotifyType.RunPlayCountUpdate, OnRunPlayCountUpdate);
        }

        /// <summary>
        /// Mirrors AddListeners with the same handlers, so each subscription made there is removed
        /// here.
        /// </summary>
        void RemoveListeners()
        {
            NotifyMgr nm = this.GetNotifyMgr();
            if (nm == null)
                return;
            foreach (AchievementCondition ac in this.conditions)
            {
                if (ac.notify == NotifyType.Null)
                    continue;

                switch (ac.type)
                {
                    case AchievementCondType.Start:
                        nm.RemoveListener(ac.notify, this.NotifyStart);
                        break;
                    case AchievementCondType.Track:
                        nm.RemoveListener(ac.notify, this.NotifyTrack);
                        break;
                    case AchievementCondType.Reset:
                        nm.RemoveListener(ac.notify, this.NotifyReset);
                        break;
                }
            }
            nm.RemoveListener(NotifyType.PlayerPrefsReset, this.NotifyResetPrefs);
            nm.RemoveListener(NotifyType.PlayerLevelUp, this.NotifyLevelUp);
            nm.RemoveListener(NotifyType.RunPlayCountUpdate, OnRunPlayCountUpdate);
        }

        /// <summary>
        /// True when any condition of this type that has a notification has a stored counter at or
        /// above its count.
        /// </summary>
        bool TestOR(AchievementCondType type)
        {
            foreach (AchievementCondition ac in this.conditions)
            {
                if (ac.type != type)
                    continue;

                if (ac.notify == NotifyType.Null)
                    continue;

                int currCount = GameMgr.GetUDM().GetInt(this.GetPrefsNameCondition(ac), 0);
                if (currCount >= ac.count)
                    return true;
            }
            return false;
        }

        int CountConditions(AchievementCondType type)
        {
            int count = 0;
            foreach (AchievementCondition ac in this.conditions)
            {
                if (ac.type != type)
                    continue;

                if (ac.notify == NotifyType.Null)
                    continue;

                count++;
            }
            return count;
        }

        /// <summary>
        /// Adds points to the counter of each condition of this type that listens to n.type and
        /// passes the optional param filter. It returns true as soon as one counter reaches its
        /// target, so conditions after that one are not advanced by this notification. Example:
        /// target 5, stored 3, data count 2 gives 5 and returns true.
        /// </summary>
        bool IncCount(LORVINEX.Notify n, AchievementCondType type)
        {
            if (n == null || n.data == null)
                return false;

            foreach (AchievementCondition ac  in this.conditions)
            {
                if (ac.type != type)
                    continue;

                if (ac.notify != n.type)
                    continue;

                // With a param set, the notification data must hold that key and its text must
                // compare equal (StringCompare returns 0) to valString.
                if (!string.IsNullOrEmpty(ac.param))
                {
                    if (!n.data.ContainsKey(ac.param))
                        continue;

                    string valParam = n.data[ac.param].ToString();
                    if (Util.StringCompare(valParam, ac.valString) != 0)
                        continue;
                }

                int countPoints = 1;
                // The "count" entry must hold a boxed int; any other type makes this cast throw
                // InvalidCastException.
                if (n.data.ContainsKey("count"))
                    countPoints = (int)n.data["count"];

                string prefName = this.GetPrefsNameCondition(ac);

                int currCount = GameMgr.GetUDM().GetInt(prefName, 0);
                currCount += countPoints;

                GameMgr.GetUDM().SetInt(prefName, currCount);
                if (type == AchievementCondType.Track)
                    this.debugTrackValue = currCount;

                // Incremental Google Play progress is sent only for conditions with a count above
                // 1; completion itself is reported in OnStateComplete.
                if (GPHelper.IsLoggedIn() && ac.count > 1 && !string.IsNullOrEmpty(this.googlePlayAchieveID))
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(this.googlePlayAchieveID, countPoints, (bool success) =>
                        {
                        });
                }

                if (currCount >= ac.count)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the state is unchanged, so the start and complete hooks run only on a
        /// real change. The state is saved before the hooks run, and a change to None runs no hook.
        /// </summary>
        protected void SetState(AchievementState newState)
        {
            if (this.state == newState)
                return;

            this.state = newState;
            GameMgr.GetUDM().SetInt(GetPrefsNameState(), (int)this.state);

            if (this.state == AchievementState.Completed)
            {
                this.OnStateComplete();
            }
            else if (this.state == AchievementState.Started)
            {
                this.OnStateStart();
            }
        }

        /// <summary>
        /// Falls back to 0 when there is no game state manager or current state.
        /// </summary>
        float GetTimeSinceLevelUp()
        {
            GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
            if (gsm == null)
                return 0;

            GameState currGS = gsm.GetCurrentState();
            if (currGS == null)
                return 0;

            return currGS.GetTimeSinceLevelUp();
        }

        /// <summary>
        /// Captures the start time and run count only while timeStarted is 0, and saves them only
        /// when neither key exists yet, so an existing start record is kept.
        /// </summary>
        protected virtual void OnStateStart()
        {
            if (this.GetUserDataMgr() == null)
                return;

            if (this.timeStarted == 0f)
            {
                this.timeStarted = GetTimeSinceLevelUp();
                this.runCountWhenStarted = GameMgr.GetUDM().GetInt("RunsSinceLevelUp", 0);

                string timeK = this.GetPrefsName() + "_TimeStarted";
                string countK = this.GetPrefsName() + "_StartingRunCount";

                if (!GameMgr.GetUDM().HasKey(timeK) && !GameMgr.GetUDM().HasKey(countK))
                {
                    GameMgr.GetUDM().SetFloat(timeK, this.timeStarted);
                    GameMgr.GetUDM().SetInt(countK, this.runCountWhenStarted);
                }
            }
        }

        protected virtual void OnStateComplete()
        {
            if (this.GetUserDataMgr() == null)
                return;

            // Without a notification manager, the completion notice and the finish time and run
            // data are all skipped; only the Google Play report below still happens.
            if (this.GetNotifyMgr() != null)
            {
                string descRepl = this.GetLocDesc();

                if (!this.hidden)
                {
                    Hashtable notifyParams = new Hashtable();
                    notifyParams.Add("name", gameObject.name);
                    notifyParams.Add("description", descRepl);
                    this.GetNotifyMgr().PostNotify(NotifyType.AchievementComplete, this, notifyParams);
                }

                this.timeFinished = GetTimeSinceLevelUp();
                GameMgr.GetUDM().SetFloat(this.GetPrefsName() + "_TimeFinish", this.timeFinished);

                float secondsSinceStart = this.timeFinished - this.timeStarted;

                //now count how many runs have passed during start / stop
                int currCount = 0;
                // Counts runs between start and finish. Example: started at 3 RunsSinceLevelUp and
                // finished at 7 gives 4; equal values give 0.
                int runCount = GameMgr.GetUDM().GetInt("RunsSinceLevelUp", 0);
                if(runCount != this.runCountWhenStarted)
                {
                    currCount = runCount - this.runCountWhenStarted;
                }
                this.runFinished = currCount;
                GameMgr.GetUDM().SetInt(this.GetPrefsName() + "_RunFinish", this.runFinished);
            }

            if (GPHelper.IsLoggedIn() && !string.IsNullOrEmpty(this.googlePlayAchieveID))
            {
                // Reports 100% progress to Google Play; the callback only logs whether it
                // succeeded.
                Social.ReportProgress(this.googlePlayAchieveID, 100f, (bool success) =>
                    {
                        if (success)
                            Util.Log("Successfully completed achievement " + this.name + " in google play");
                        else
                            Util.Log("Failed to complete achievement " + this.name + " in google play");
                    });
            }
        }

        /// <summary>
        /// Zeroes every condition counter, including those with a Null notify or a non-Track type.
        /// State and timing keys are not touched.
        /// </summary>
        void ResetData()
        {
            foreach(AchievementCondition ac in this.conditions)
            {
                GameMgr.GetUDM().SetInt(this.GetPrefsNameCondition(ac), 0);
                if (ac.type == AchievementCondType.Track)
                    this.debugTargetValue = ac.count;
            }
            this.debugTrackValue = 0;
        }

        /// <summary>
        /// Every stored key uses the game object name as its prefix, so two achievements on objects
        /// with the same name share their data.
        /// </summary>
        protected string GetPrefsName()
        {
            if (this.gameObject != null)
                return this.gameObject.name;
            return "_DataDefaultAchievement";
        }

        string GetPrefsNameState()
        {
            return this.GetPrefsName() + ".State";
        }

        string GetPrefsNameCondition(AchievementCondition ac)
        {
            // Example: object "A" with a Track condition on notify N gives the key "A.Track.N".
            return this.GetPrefsName() + "." + ac.type.ToString() + "." + ac.notify.ToString();
        }

        public string GetDebugString()
        {
            return description + " " + debugTrackValue + "/" + debugTargetValue;
        }

        /// <summary>
        /// Puts debugTargetValue into the localized description.
        /// </summary>
        public string GetLocDesc()
        {
            return Util.GetLocReplace(description, this.debugTargetValue.ToString());
        }

        /// <summary>
        /// Ignored when the notification carries no data, when the level does not match, or once
        /// the achievement is Started or Completed.
        /// </summary>
        public void NotifyStart(LORVINEX.Notify n)
        {
            if (n == null || n.data == null)
                return;

            if (!IsLevelValid())
                return;

            if (this.state == AchievementState.Started || this.state == AchievementState.Completed)
                return;

            bool startCondMet = this.IncCount(n, AchievementCondType.Start);
            if(startCondMet)
            {
                this.SetState(AchievementState.Started);
                Util.Log("Achievement " + this.GetPrefsName() + " is started");
            }
        }

        public void NotifyTrack(LORVINEX.Notify n)
        {
            if(!IsLevelValid())
                return;

            if (this.state == AchievementState.Completed)
                return;

            // With no active Start condition needing a nonzero count, the first track event starts
            // the achievement and is counted. If one exists, the event is dropped until it is met.
            if (this.state == AchievementState.None)
            {
                bool startingCondExists = false;
                foreach (AchievementCondition ac in this.conditions)
                {
                    if (ac.type == AchievementCondType.Start && ac.notify != NotifyType.Null && ac.count != 0)
                    {
                        startingCondExists = true;
                        break;
                    }
                }

                if (!startingCondExists)
                {
                    this.SetState(AchievementState.Started);
                }
                else
                    return;
            }

            // A notification with no data makes IncCount return false, so it can start the
            // achievement but never advances it.
            bool achieved = this.IncCount(n, AchievementCondType.Track);

            if (achieved )
            {
                this.SetState(AchievementState.Completed);
                Util.Log("Achievement " + this.GetPrefsName() + " is complete");
            }
        }

        /// <summary>
        /// Runs the auto-start check again for achievements whose level now matches.
        /// </summary>
        public void NotifyLevelUp(LORVINEX.Notify n)
        {
            if (!this.IsLevelValid())
                return;

            this.StartIfNoStartConditions();
        }

        /// <summary>
        /// Completed achievements ignore resets. Otherwise, once a Reset counter reaches its count,
        /// the state goes back to None and all counters are zeroed.
        /// </summary>
        public void NotifyReset(LORVINEX.Notify n)
        {
            if (!IsLevelValid())
                return;

            if (state == AchievementState.Completed)
                return;

            bool reset = this.IncCount(n, AchievementCondType.Reset);
            if(reset)
            {
                this.SetState(AchievementState.None);
                this.ResetData();
                Util.Log("Achievement " + this.GetPrefsName() + " is reset");
            }
        }

        /// <summary>
        /// Clears the in-memory state and start time, then runs Start again to reload from the
        /// store. isRegistered stays set, so the achievement is not registered again.
        /// </summary>
        public void NotifyResetPrefs(LORVINEX.Notify n)
        {
            state = AchievementState.None;
            timeStarted = 0;
            Start();
        }

        /// <summary>
        /// Saves runs and time elapsed since start under "_Runs" and "_Time". The run count here
        /// comes from GetRunCount, while OnStateComplete reads the RunsSinceLevelUp key.
        /// </summary>
        public void OnRunPlayCountUpdate(Notify n)
        {
            if (this.GetUserDataMgr() == null)
                return;

            string runCountK = this.GetPrefsName() + "_Runs";
            string timeK = this.GetPrefsName() + "_Time";

            int countAfterStarted = this.GetUserDataMgr().GetRunCount() - this.runCountWhenStarted;
            float timeAfterStarted = this.GetTimeSinceLevelUp() - this.timeStarted;

            GameMgr.GetUDM().SetInt(runCountK, countAfterStarted);
            GameMgr.GetUDM().SetFloat(timeK, timeAfterStarted);
        }
    }
}
