/*
 * While the UI is neither showing nor hiding, posts UITapToStart on every frame that has a touch
 * or a key held.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UITapToStart : UIBase
    {
        public UITapToStart() : base() { }

        void Update() {
            if(IsShowing() || IsHiding()) {
                return;
            }

            if(Input.touchCount > 0 || Input.anyKey) {
                NotifyMgr nm = GetNotifyMgr();
                if(nm != null) {
                    nm.PostNotify(NotifyType.UITapToStart, this);
                }
            }
        }
    }
}
