/*
 * First rating prompt. The positive button hands over to UIRatingPrompt2, and the feedback button
 * opens feedbackURL, records the feedback choice and logs an analytics event before cancelling.
 * Each time the prompt finishes hiding, it posts DismissRatingPrompt, provided the UI and notify
 * managers exist.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIRatingPrompt1 : UIBase
    {
        public string feedbackURL = "http://feedback.example/form";

        public void OnLoveBtn()
        {
            UIMgr uimgr = GetUIMgr();

            if (uimgr == null)
            {
                return;
            }

            uimgr.ShowUI("UIRatingPrompt2");
            Hide();
        }

        public void OnFeedbackBtn()
        {
            Application.OpenURL(feedbackURL);

            UserDataMgr.RateFeedback();

            // The event's name is set between EventDataBegin and EventDataEnd.
            Analytics.EventDataBegin();
            Analytics.EventSetName("complete.feedback.rate");
            Analytics.EventDataEnd();

            OnCancel();
        }

        public override void OnFinishedHide()
        {
            base.OnFinishedHide();

            if (GetUIMgr() == null ||
                GetNotifyMgr() == null)
            {
                return;
            }

            GetNotifyMgr().PostNotify(NotifyType.DismissRatingPrompt, this);
        }
    }
}
