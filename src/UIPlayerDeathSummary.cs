/*
 * The retry button posts the same retry notification as the pause menu, without parameters, and
 * hides this screen.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIPlayerDeathSummary : UIBase
    {
        public void OnRetry()
        {
            GetNotifyMgr().PostNotify(NotifyType.UIPauseRetry, this);
            Hide();
        }
    }
}
