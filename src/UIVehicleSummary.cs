/*
 * A summary after the vehicle section: Retry posts UIPauseRetry, and Continue sets the game state
 * to "prerobot". Both then hide the UI, and both do nothing while CanClickButtons returns false.
 */
using UnityEngine;

namespace LORVINEX
{
	public class UIVehicleSummary : UIWinLose {
        public UIVehicleSummary() : base() { }

        public void OnRetry() {
            if(!this.CanClickButtons()) {
                return;
            }

            NotifyMgr nm = this.GetNotifyMgr();
            if(nm != null) {
                nm.PostNotify(NotifyType.UIPauseRetry, this);
            }

            Hide();
        }

        public void OnContinue() {
            if(!this.CanClickButtons()) {
                return;
            }

            GameStateMgr gsm = this.GetGameStateMgr();
            if(gsm != null) {
                gsm.SetState("prerobot");
            }

            Hide();
        }
	}
}
