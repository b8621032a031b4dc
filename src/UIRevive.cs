/*
 * Revive offer shown after a death. Show decides between run and robot mode, checks whether the
 * revive tutorial still blocks skipping, restarts the countdown bar, and computes the price from
 * DataConstants. OnRevive charges gems if a gem price is set and coins otherwise; if payment fails
 * it opens the coin store, and on success it posts PlayerRevive with the cost and state and counts
 * the revive. Skipping forces the countdown to finish so that UIReviveProgress posts the expiry.
 * The countdown pauses while the store is open and resumes when UIPopUpCoinsDeath finishes hiding
 * or the app regains focus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
    public class UIRevive : UIBase
    {
        /// <summary>
        /// The mode strings also serve as the purchase reason passed to UseGems.
        /// </summary>
        private const string RUN_MODE = "Run Revive";
        private const string ROBOT_MODE = "Robot Revive";
        private const string RUN_TUTORIAL_NAME = "_DataRunReviveTutorial";

        public string notEnoughGemsTitle = "Warning";
        public string notEnoughGemsText = "Not enough gems";

        public UILabel costLabel;

        private bool isPaused;
        private int costCoins;
        private int costGems;
        private bool finishedReviveTutorial;
        private UIReviveProgress progbar;

        private string reviveMode = RUN_MODE;
        /// <summary>
        /// Maps each mode to the log tag passed with gem purchases; filled in Awake.
        /// </summary>
        private Dictionary<string,string> logPurchaseMode = new Dictionary<string, string>();

        private void Awake()
        {
            logPurchaseMode[RUN_MODE] = "run_boost";
            logPurchaseMode[ROBOT_MODE] = "rob_boost";
        }

        void OnEnable()
        {
            NotifyMgr nm = GetNotifyMgr();

            if (nm == null)
            {
                return;
            }

            nm.AddListener(NotifyType.UIHideFinished, OnNotifyUIHideFinished);
        }

        void OnDisable()
        {
            NotifyMgr nm = GetNotifyMgr();

            if (nm == null)
            {
                return;
            }

            nm.RemoveListener(NotifyType.UIHideFinished, OnNotifyUIHideFinished);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnSkip();
            }
        }

        public override void Show(Hashtable param)
        {
            base.Show(param);

            GameStateMgr gsm = GetGameStateMgr();

            if (gsm == null)
            {
                return;
            }

            string state = gsm.GetCurrentStateName();

            // Any other state name keeps the previous mode, which starts as RUN_MODE.
            if (state == "run")
            {
                reviveMode = RUN_MODE;
            }
            else if (state == "robot")
            {
                reviveMode = ROBOT_MODE;
            }

            // if tutorial is enabled, then the player needs to do the tutorial the first time (revive == 0)
            // otherwise, they've done the tutorial and now they can skip right away (revive == 1)
            if (GetUserDataMgr() != null && GetTutorialMgr() != null)
            {
                // When either manager is missing, finishedReviveTutorial keeps its earlier value.
                if (GetTutorialMgr().TutorialEnabled(RUN_TUTORIAL_NAME))
                {
                    finishedReviveTutorial = GetUserDataMgr().GetInt("RunReviveTutorialDone", 0) == 1;
                }
                else
                {
                    finishedReviveTutorial = true;
                }
            }

            GameObject go = Util.Find(gameObject, "ReviveProgressBar");
            
            if (go != null)
            {
                progbar = go.GetComponent<UIReviveProgress>();
            }

            // The bar restarts at full length, unpaused, each time the screen is shown.
            progbar.ResetValue();
            progbar.Unpause();

            DataConstants dc = GameMgr.Instance.GetDataConstants();

            if (dc != null)
            {
                costCoins = dc.reviveCostCoins;
                costGems = dc.reviveCostGems;

                if (costGems > 0)
                {
                    // The price rises by 2 gems for each earlier revive this run. With a stored
                    // count of 3 and a base of 5 gems, 2 × 2 = 4 is added for a total of 9; the
                    // default of 1 adds nothing.
                    int numRevivesThisRun = GameMgr.GetUDM().GetInt("ReviveCountThisRun", 1) - 1;
                    costGems += 2 * numRevivesThisRun; // costs more gems for subsequent revives
                }
            }

            if (costLabel != null)
            {
                // Gems take priority over coins, the same order OnRevive charges in; if both are
                // zero, the label keeps its previous text.
                if (costGems > 0)
                {
                    costLabel.text = costGems.ToString() + "(g)";
                }
                else if (costCoins > 0)
                {
                    costLabel.text = costCoins.ToString() + "(c)";
                }
            }
        }

        // Event sequence is to pause then unpause, so use OnGainFocus instead of OnLostFocus.
        protected override void OnGainFocus()
        {
            if (progbar == null)
            {
                return;
            }

            if (progbar.IsPaused())
            {
                progbar.Unpause();
            }
        }

        /// <summary>
        /// Pauses the countdown and opens the coin store; OnRevive also calls this when payment
        /// fails.
        /// </summary>
        public override void OnCoinsStore()
        {
            UIMgr uimgr = GetUIMgr();

            if (uimgr != null)
            {
                if (progbar)
                {
                    progbar.Pause();
                }

                isPaused = true;
                uimgr.ShowUI("UIStoreCoins");
            }
        }

        public void OnRevive()
        {
            Util.Log(GetType().Name + "::" + System.Reflection.MethodBase.GetCurrentMethod().Name);

            if (!CanClickButtons())
            {
                return;
            }

            DataConstants dc = GameMgr.Instance.GetDataConstants();

            if (!dc)
            {
                Util.Log("Revive failed, constants does not exist");
                return;
            }

            UserDataMgr udm = GetUserDataMgr();

            if (udm == null)
            {
                return;
            }

            bool purchaseSuccess = false;

            // Only one currency is charged. With both costs at zero, purchaseSuccess stays false
            // and the coin store opens.
            if (costGems > 0)
            {
                purchaseSuccess = udm.UseGems(costGems, reviveMode, logPurchaseMode [reviveMode]);
            }
            else if (costCoins > 0)
            {
                purchaseSuccess = udm.UseCoins(costCoins);
            }

            if (!purchaseSuccess)
            {
                Util.Log("Revive failed, not enough coins");
                OnCoinsStore();

                return;
            }

            Util.Log("Revive");

            if (progbar)
            {
                // The countdown is refilled before the screen hides.
                progbar.ResetValue();
            }

            NotifyMgr nm = GetNotifyMgr();

            if (nm != null)
            {
                Hashtable param = new Hashtable();

                param.Add("coins", costCoins);
                param.Add("gems", costGems);

                GameStateMgr gsm = GetGameStateMgr();

                if (gsm != null)
                {
                    param.Add("state", gsm.GetCurrentStateName());
                }

                if (costGems != 0)
                {
                    Analytics.Purchase("Revive." + gsm.GetCurrentStateName(), "gems", costGems, 1);
                }
                else if (costCoins != 0)
                {
                    Analytics.Purchase("Revive." + gsm.GetCurrentStateName(), "coin", costCoins, 1);
                }

                nm.PostNotify(NotifyType.PlayerRevive, this, param);
            }

            // Raises the per-run counter that Show uses to price the next revive.
            GameMgr.GetUDM().AddInt("ReviveCountThisRun", 1, false);

            Hide();
        }

        public void OnSkip()
        {
            // Skipping is blocked while the revive tutorial is enabled and not yet marked done.
            if (!finishedReviveTutorial && GetUserDataMgr() != null && GetUserDataMgr().GetInt("RunReviveTutorialDone", 0) == 0)
            {
                return;
            }

            // Setting the remaining time to zero lets the bar's next unpaused Update post the
            // expiry notification.
            if (progbar)
            {
                progbar.ForceDone();
            }
        }

        /// <summary>
        /// Resumes the countdown once "UIPopUpCoinsDeath" finishes hiding and ignores other
        /// screens. The bar is looked up again by name here instead of through progbar.
        /// </summary>
        private void OnNotifyUIHideFinished(Notify n)
        {
            if (n == null)
            {
                return;
            }

            if (n.data == null)
            {
                return;
            }

            if (n.data.ContainsKey("name") == false)
            {
                return;
            }

            string name = (string) n.data ["name"];

            if (name == "UIPopUpCoinsDeath")
            {
                isPaused = false;

                GameObject go = Util.Find(gameObject, "ReviveProgressBar");

                if (go == null)
                {
                    return;
                }

                UIReviveProgress script = go.GetComponent<UIReviveProgress>();

                if (!script)
                {
                    return;
                }

                script.Unpause();
            }
        }
    }
}
