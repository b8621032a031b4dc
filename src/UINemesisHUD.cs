/*
 * Drives the in-run HUD for a two-player run by turning game notifications, received while the
 * component is enabled, into screen updates: names and avatars, a timed power-up indicator, a
 * queue of pop-up messages and a row of boost icons. Every power-up change goes through
 * OnPowerUpChanged(string, float), which shows the matching child under powerUpParent and stores
 * the duration, and Update counts that duration down only while isRunning is true. Achievement and
 * pickup events push text onto notifList, and a single coroutine shows the entries one at a time,
 * sending those that start with GOAL_TAG to the goal widget. The runner from a start-running
 * notification is kept so later boost-consumed events can rebuild the boost grid, and headstart
 * begin and end switch the pause button off and on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
    public class UINemesisHUD : UIBase
    {
        /// <summary>
        /// Prefix that marks a queued message for the goal widget; NotifCoroutine strips it before
        /// display, so "[GOAL]Collect 10 coins" shows as "Collect 10 coins".
        /// </summary>
        private const string GOAL_TAG = "[GOAL]";

        public UILabel playerName;
        public UILabel opponentName;

        public UITexture playerImage;
        public UITexture opponentImage;

        public UILabel labelCurrentSection;
        public UILabel labelTutorialText;

        public UIWidget powerUpParent; // should have the power up sprites in children; name = power up name
        public UIProgressBar powerUpBar;
        public TweenAlpha powerUpTween;
        public UIWidget notifGeneric; // "Pickup" use case
        public UIWidget notifGoal; // "Goal" use case

        /// <summary>
        /// Seconds a message stays on screen between its enter and exit tweens.
        /// </summary>
        public float notifDelay = 2.0f;

        /// <summary>
        /// First-in, first-out queue of pending messages. The head entry stays in the list while it
        /// is shown and is removed only after its exit tween.
        /// </summary>
        private List<string> notifList = new List<string>();
        /// <summary>
        /// True while NotifCoroutine is working through notifList, so NotifAdd does not start a
        /// second coroutine.
        /// </summary>
        private bool notifActive = false;

        /// <summary>
        /// Full length of the current power-up in seconds, used to compute the bar fraction; zero
        /// means no power-up is active.
        /// </summary>
        private float powerUpDurationTotal;
        /// <summary>
        /// Seconds left on the current power-up, counted down in Update.
        /// </summary>
        private float powerUpDuration;

        public string notifMysteryBoxText = "You got the mystery box!";
        public string notifGoalsCompleteText = "All goals complete!";

        public UIButton pauseButton;

        /// <summary>
        /// Filled in by IsPlaying on the first successful lookup and not looked up again after
        /// that.
        /// </summary>
        private GameState currGameState;
        private bool isRunning;
        private bool isHeadstart;

        // boosts
        public UIGrid boostsGrid;
        public UIWidget boostsItem;

        /// <summary>
        /// Boost count from the last PopulateBoosts call; reset to zero when a new runner arrives.
        /// </summary>
        private int boostsLastCount;
        /// <summary>
        /// Runner from the latest start-running notification; OnBoostConsumed rebuilds the grid
        /// from it.
        /// </summary>
        private RunnerController runner;

        private void Update()
        {
            // The countdown runs only during a run, so the bar stops moving once OnPlayerDying
            // clears isRunning.
            if (powerUpBar != null &&
                powerUpDurationTotal > 0 &&
                powerUpDuration > 0 &&
                isRunning)
            {
                powerUpDuration -= Time.deltaTime;

                // On expiry this hides the bar and the icons and zeroes both durations, so the
                // block stays idle until the next power-up.
                if (powerUpDuration <= 0)
                {
                    NGUITools.SetActive(powerUpBar.gameObject, false);

                    if (powerUpParent != null)
                    {
                        powerUpParent.gameObject.SetActive(false);
                    }

                    powerUpDurationTotal = 0;
                    powerUpDuration = 0;
                }
                else
                {
                    // Fraction of time remaining; for example, 3 s left of 12 s gives a bar value
                    // of 0.25.
                    powerUpBar.value = powerUpDuration / powerUpDurationTotal;
                }
            }

            // disable pause button during headstart
            if (isHeadstart && pauseButton != null)
            {
                // This is applied again every frame for as long as the headstart lasts;
                // OnRunHeadStartEnd turns the button back on.
                pauseButton.isEnabled = false;
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // When the app resumes (pauseStatus false) and has focus, the pause screen opens after
            // a 0.1 s delay through Invoke by method name. OnPause does nothing if the pause
            // screen is already showing.
            if (!pauseStatus)
            {
                if (haveFocus)
                {
                    Invoke("OnPause", 0.1f);
                }
            }
        }

        /// <summary>
        /// Adds a message to the queue and starts the display coroutine only if none is running;
        /// later messages wait their turn in notifList.
        /// </summary>
        private void NotifAdd(String text)
        {
            notifList.Add(text);

            if (!notifActive)
            {
                notifActive = true;
                StartCoroutine(NotifCoroutine());
            }
        }

        /// <summary>
        /// Returns false when there is no state manager or no current state; otherwise it asks the
        /// cached state.
        /// </summary>
        private bool IsPlaying()
        {
            if (currGameState == null)
            {
                GameStateMgr gsm = GetGameStateMgr();

                if (gsm == null)
                {
                    return false;
                }

                currGameState = gsm.GetCurrentState();

                if (currGameState == null)
                {
                    return false;
                }
            }

            return currGameState.IsPlaying();
        }

        public override void OnFinishedShow()
        {
            base.OnFinishedShow();

            // Clears any leftover power-up display before the names and avatars are set.
            OnPowerUpChanged(string.Empty, 0);

            // "YOU" and "OPPONENT" are used when user data has no stored names.
            playerName.text = GetUserDataMgr().GetString("PlayerName", "YOU");
            opponentName.text = GetUserDataMgr().GetString("OpponentName", "OPPONENT");
            playerImage.mainTexture = NemesisDatas.Player1AvatarTexture;
            opponentImage.mainTexture = NemesisDatas.Player2AvatarTexture;
        }

        void OnEnable()
        {
            NotifyMgr nm = GetNotifyMgr();

            if (nm != null)
            {
                // RunPlayerChanged and RunPlayerStartRun both go to OnStartRunning, so either one
                // marks the run as started and can supply a new runner.
                nm.AddListener(NotifyType.PowerUpChanged, OnPowerUpChanged);
                nm.AddListener(NotifyType.AchievementComplete, OnAchievementComplete);
                nm.AddListener(NotifyType.RunPlayerChanged, OnStartRunning);
                nm.AddListener(NotifyType.RunPlayerStartRun, OnStartRunning);
                nm.AddListener(NotifyType.RunBoostConsumed, OnBoostConsumed);
                nm.AddListener(NotifyType.RunPlayerDying, OnPlayerDying);
                nm.AddListener(NotifyType.RunCollectItem, OnCollectItem);
                nm.AddListener(NotifyType.RunHeadStartBegin, OnRunHeadStartBegin);
                nm.AddListener(NotifyType.RunHeadStartEnd, OnRunHeadStartEnd);
            }
        }

        /// <summary>
        /// Removes the listeners OnEnable added, then drops queued messages and hides both widgets.
        /// It clears notifActive so the next NotifAdd call starts a fresh coroutine.
        /// </summary>
        void OnDisable()
        {
            NotifyMgr nm = GetNotifyMgr();

            if (nm != null)
            {
                nm.RemoveListener(NotifyType.PowerUpChanged, OnPowerUpChanged);
                nm.RemoveListener(NotifyType.AchievementComplete, OnAchievementComplete);
                nm.RemoveListener(NotifyType.RunPlayerChanged, OnStartRunning);
                nm.RemoveListener(NotifyType.RunPlayerStartRun, OnStartRunning);
                nm.RemoveListener(NotifyType.RunBoostConsumed, OnBoostConsumed);
                nm.RemoveListener(NotifyType.RunPlayerDying, OnPlayerDying);
                nm.RemoveListener(NotifyType.RunCollectItem, OnCollectItem);
                nm.RemoveListener(NotifyType.RunHeadStartBegin, OnRunHeadStartBegin);
                nm.RemoveListener(NotifyType.RunHeadStartEnd, OnRunHeadStartEnd);
            }

            // reset notify
            if (notifGoal != null)
            {
                notifList.Clear();
                notifActive = false;
                NGUITools.SetActive(notifGoal.gameObject, false);
                NGUITools.SetActive(notifGeneric.gameObject, false);
            }
        }

        /// <summary>
        /// Activates the section label the first time it is used, then sets its text; does nothing
        /// when no label is assigned.
        /// </summary>
        public void SetCurrentSection(string section)
        {
            if (labelCurrentSection)
            {
                if (!labelCurrentSection.gameObject.activeSelf)
                {
                    labelCurrentSection.gameObject.SetActive(true);
                }

                labelCurrentSection.text = section;
            }
        }

        /// <summary>
        /// Opens the pause screen once and posts PauseGame; a call while UIPause is already active
        /// does nothing.
        /// </summary>
        public void OnPause()
        {
            UIMgr uimgr = GetUIMgr();

            if (uimgr == null)
            {
                return;
            }

            if (uimgr.IsUIActive("UIPause"))
            {
                return;
            }

            uimgr.ShowUI("UIPause");

            NotifyMgr nm = GetNotifyMgr();

            if (nm != null)
            {
                nm.PostNotify(NotifyType.PauseGame, this);
            }
        }

        public void RunFlyCheat()
        {
            NotifyMgr nm = GetNotifyMgr();

            if (nm != null)
            {
                nm.PostNotify(NotifyType.RunFlyCheat, this);
            }
        }

        public void TogglePlane()
        {
            NotifyMgr nm = GetNotifyMgr();

            if (nm != null)
            {
                nm.PostNotify(NotifyType.RunTogglePlane, this);
            }
        }

        /// <summary>
        /// Switches the stored "RightTapMode" value between Toggle.OFF and Toggle.ON. A missing
        /// value counts as OFF, so the first call stores ON.
        /// </summary>
        public void ToggleAttackMode()
        {
            int mode = GameMgr.GetUDM().GetInt("RightTapMode", (int) Toggle.OFF);
            
            if (mode == (int) Toggle.OFF)
            {
                mode = (int) Toggle.ON;
            }
            else
            {
                mode = (int) Toggle.OFF;
            }
            
            GameMgr.GetUDM().SetInt("RightTapMode", mode);
        }

        public void SetTutorialText(string text)
        {
            if (labelTutorialText == null)
            {
                return;
            }

            // An empty string hides the label; any other text shows it.
            labelTutorialText.gameObject.SetActive(text != string.Empty);
            labelTutorialText.text = text;
        }

        /// <summary>
        /// Reads "name" and an optional "duration" from the notification. Without a name nothing
        /// changes; without a duration, 0 is passed, which hides the indicator.
        /// </summary>
        private void OnPowerUpChanged(Notify n)
        {
            if (n == null || n.data == null)
            {
                return;
            }

            string powerName;
            float duration = 0;

            if (n.data.ContainsKey("name") == false)
            {
                return;
            }

            powerName = (string) n.data ["name"];

            if (n.data.ContainsKey("duration"))
            {
                duration = (float) n.data ["duration"];
            }

            OnPowerUpChanged(powerName, duration);
        }

        private void OnAchievementComplete(Notify n)
        {
            if (n == null || n.data == null)
            {
                return;
            }

            if (n.data.ContainsKey("description") == false)
            {
                return;
            }

            // The tag makes the coroutine show this message in the goal widget.
            NotifAdd(GOAL_TAG + (string) n.data ["description"]);

            // When the achievement manager reports the level complete, a second, untagged message
            // is queued behind the goal message and appears in the generic widget.
            if (GetAchievementMgr() != null && GetAchievementMgr().IsLevelComplete(-1))
            {
                Util.Log("add all goals complete");
                NotifAdd(notifGoalsCompleteText);
            }
        }

        private void OnStartRunning(Notify n)
        {
            // Marks the run as started and enables the current pulse tween, which OnPowerUpChanged
            // leaves disabled when it is created before the run begins.
            isRunning = true;

            if (powerUpTween != null)
            {
                powerUpTween.enabled = true;
            }

            if (n != null && n.data != null)
            {
                if (n.data.ContainsKey("controller"))
                {
                    // A new runner resets the boost count and the icon grid is rebuilt from that
                    // runner's boosts.
                    runner = (RunnerController) (n.data ["controller"]);

                    boostsLastCount = 0;
                    PopulateBoosts(runner);
                }
            }
        }

        private void OnBoostConsumed(Notify n)
        {
            PopulateBoosts(runner);
        }

        private void OnPlayerDying(Notify n)
        {
            isRunning = false;
            // An empty name with zero duration hides every power-up icon and the bar.
            OnPowerUpChanged(string.Empty, 0);
        }

        private void OnCollectItem(Notify n)
        {
            if (n == null || n.data == null)
            {
                return;
            }

            if (n.data.ContainsKey("name") == false)
            {
                return;
            }

            string name = (string) n.data ["name"];

            // Only these two mystery box item names queue a pickup message; other items are
            // ignored.
            if (Util.StringCompare(name, "ItemMysteryBox", false) == 0 ||
                Util.StringCompare(name, "ItemVMMysteryBox", false) == 0)
            {
                NotifAdd(notifMysteryBoxText);
            }
        }

        private void OnRunHeadStartBegin(Notify n)
        {
            isHeadstart = true;
        }

        private void OnRunHeadStartEnd(Notify n)
        {
            isHeadstart = false;

            // enable pause button if we're ending headstart
            if (pauseButton != null)
            {
                pauseButton.isEnabled = true;
            }
        }

        /// <summary>
        /// Goes through each child of powerUpParent: it destroys earlier pulse tweens (group 99),
        /// shows the child whose object name matches, and hides the rest. It then stores the
        /// duration for Update, and a duration of 0 hides both the bar and the parent.
        /// </summary>
        private void OnPowerUpChanged(string name, float duration)
        {
            Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (powerUpParent == null)
            {
                return;
            }

            GameObject parent = powerUpParent.gameObject;

            if (parent == null)
            {
                return;
            }

            foreach (Transform t in parent.transform)
            {
                if (t == null || t.gameObject == null)
                {
                    continue;
                }

                // remove pulse tween
                TweenAlpha[] tweens = t.gameObject.GetComponents<TweenAlpha>();

                foreach (TweenAlpha tween in tweens)
                {
                    if (tween.tweenGroup == 99)
                    {
                        Destroy(tween);
                    }
                }

                if (Util.StringCompare(name, t.gameObject.name, false) == 0)
                {
                    NGUITools.SetActive(t.gameObject, true);

                    // add pulse tween
                    powerUpTween = t.gameObject.AddComponent<TweenAlpha>();

                    if (powerUpTween != null)
                    {
                        powerUpTween.to = 0;
                        powerUpTween.method = UITweener.Method.EaseInOut;
                        powerUpTween.style = UITweener.Style.PingPong;
                        powerUpTween.steeperCurves = true;
                        powerUpTween.duration = 0.1f;
                        powerUpTween.delay = duration - 2f;
                        // Group 99 is how the loop above finds and destroys this tween on the next
                        // change.
                        powerUpTween.tweenGroup = 99;
                        powerUpTween.ignoreTimeScale = false;
                        // Stays disabled until OnStartRunning when the run has not started yet.
                        powerUpTween.enabled = isRunning;
                    }

                    UISprite sprite = t.GetComponent<UISprite>();

                    if (sprite != null)
                    {
                        // Restores full opacity in case a destroyed pulse tween left the sprite
                        // partly faded.
                        Color col = sprite.color;
                        col.a = 1.0f;
                        sprite.color = col;
                    }
                }
                else
                {
                    NGUITools.SetActive(t.gameObject, false);
                }
            }

            powerUpDurationTotal = duration;
            powerUpDuration = duration;

            if (powerUpBar != null)
            {
                NGUITools.SetActive(powerUpBar.gameObject, duration > 0);
                // A new power-up always starts with a full bar.
                powerUpBar.value = 1;
            }

            if (parent != null)
            {
                parent.SetActive(duration > 0);
            }
        }

        /// <summary>
        /// Rebuilds the boost grid from scratch: it deletes all children, clones boostsItem once
        /// per boost, and sets each clone's "Sprite" child to that boost's HUD atlas and icon. It
        /// then asks the grid to reposition. A clone without such a sprite stays in the grid with
        /// the template's image.
        /// </summary>
        private void PopulateBoosts(RunnerController rc)
        {
            if (rc == null ||
                boostsItem == null ||
                boostsGrid == null)
            {
                return;
            }

            List<DataRunBoosts.Info> boosts = rc.GetBoosts();

            Util.DeleteAllChildren(boostsGrid.gameObject, string.Empty);

            // Each cell is the template size plus 2 units of horizontal spacing; for example, a
            // 40-wide item gives 42-wide cells.
            boostsGrid.cellWidth = boostsItem.width + 2;
            boostsGrid.cellHeight = boostsItem.height;

            foreach (DataRunBoosts.Info info in boosts)
            {
                GameObject go = NGUITools.AddChild(boostsGrid.gameObject, boostsItem.gameObject);

                if (go == null)
                {
                    continue;
                }

                NGUITools.SetActive(go, true);

                GameObject goSprite = Util.Find(go, "Sprite");

                if (goSprite == null)
                {
                    continue;
                }

                UISprite sprite = goSprite.GetComponent<UISprite>();

                if (sprite == null)
                {
                    continue;
                }

                sprite.atlas = info.iconAtlasHUD;
                sprite.spriteName = info.iconHUD;
            }

            boostsGrid.repositionNow = true;
            boostsLastCount = boosts.Count;
        }

        /// <summary>
        /// Shows queued messages one after another until the list is empty, and does nothing if
        /// notifGoal is unassigned. For each message it hides both widgets, picks one by the tag,
        /// sets its label, and plays the enter tween, the hold and the exit tween in turn.
        /// </summary>
        private IEnumerator NotifCoroutine()
        {
            if (notifGoal == null)
            {
                yield break;
            }

            notifActive = true;

            while (notifList.Count > 0)
            {
                UITweener tweenEnter = null;
                UITweener tweenExit = null;

                Util.Log("Show goal parent");
                NGUITools.SetActive(notifGoal.gameObject, false);
                NGUITools.SetActive(notifGeneric.gameObject, false);

                string text = notifList [0];

                UIWidget parent;

                // An index of 0 means the text starts with the tag.
                if (text.IndexOf(GOAL_TAG) == 0)
                {
                    parent = notifGoal;

                    int goalTagLen = GOAL_TAG.Length;

                    // Removes the tag; for example, a 6-character tag on a 20-character entry
                    // leaves the last 14 characters.
                    text = text.Substring(goalTagLen, text.Length - goalTagLen);
                }
                else
                {
                    parent = notifGeneric;
                }

                NGUITools.SetActive(parent.gameObject, true);

                UITweener[] tweens = parent.GetComponents<UITweener>();

                // Enter and exit tweens are found by tween group (10 enters, 11 exits); when a
                // tween is missing, its wait is skipped.
                foreach (UITweener tw in tweens)
                {
                    if (tw.tweenGroup == 10)
                    {
                        tweenEnter = tw;
                    }
                    else if (tw.tweenGroup == 11)
                    {
                        tweenExit = tw;
                    }
                }

                UILabel goalLabel = parent.GetComponentInChildren<UILabel>();

                if (goalLabel != null)
                {
                    goalLabel.text = text;
                }

                if (tweenEnter != null)
                {
                    Util.Log("Tween enter play");
                    tweenEnter.ResetToBeginning();
                    tweenEnter.PlayForward();
                    // Total time on screen is enter plus notifDelay plus exit; for example, a 0.5
                    // s enter, 2 s delay and 0.5 s exit keep a message up for 3 s.
                    yield return new WaitForSeconds(tweenEnter.duration);
                }

                yield return new WaitForSeconds(notifDelay);

                if (tweenExit != null)
                {
                    tweenExit.ResetToBeginning();
                    tweenExit.PlayForward();
                    yield return new WaitForSeconds(tweenExit.duration);
                }

                NGUITools.SetActive(parent.gameObject, false);

                // The entry is removed only after it has been shown, so messages added during
                // display are appended behind it and handled by this same loop.
                notifList.RemoveAt(0);
            }

            notifActive = false;
        }
    }
}
