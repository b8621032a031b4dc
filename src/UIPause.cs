/*
 * Pause menu. Escape or the continue button posts UnpauseGame and hides the screen, while retry
 * and quit post their own notifications before hiding. When the menu is shown, it finds the world
 * map button by name if none is assigned, and disables that button only in the "robot" state at
 * stored level 0.
 */
using System.Collections;
using UnityEngine;

namespace LORVINEX
{
    public class UIPause : UIBase
    {
        public UIButton btnWorldMap;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnContinue();
            }
        }

        public override void OnFinishedShow()
        {
            base.OnFinishedShow();

            if (btnWorldMap == null)
            {
                GameObject go = Util.Find(gameObject, "WorldMapButton");

                if (go != null)
                {
                    btnWorldMap = go.GetComponent<UIButton>();
                }
            }

            if (btnWorldMap != null)
            {
                btnWorldMap.isEnabled = true;

                GameStateMgr gsm = GetGameStateMgr();

                if (gsm != null)
                {
                    string state = gsm.GetCurrentStateName();
                    // The default of -1 applies when no level is stored, and it leaves the button
                    // enabled.
                    int level = GameMgr.GetUDM().GetInt("RobotCurrentLevel", -1);

                    Util.Log("UIPause OnFinishedShow " + state + ", " + level);
                    
                    if (level == 0 && Util.StringCompare(state, "robot", false) == 0)
                    {
                        btnWorldMap.isEnabled = false;
                    }
                }
            }
        }

        public void OnContinue()
        {
            GetNotifyMgr().PostNotify(NotifyType.UnpauseGame, this);
            Hide();
        }

        public void OnRetry()
        {
            Hashtable param = new Hashtable();

            // The retry carries "reviveexpired" as false; UIPlayerDeathSummary posts the same
            // notification without parameters.
            param.Add("reviveexpired", false);
            
            GetNotifyMgr().PostNotify(NotifyType.UIPauseRetry, this, param);
            Hide();
        }

        public void OnQuit()
        {
            GetNotifyMgr().PostNotify(NotifyType.UIPauseQuit, this);
            Hide();
        }
    }
}
