/*
 * Opens the app's store page and records that the player chose to rate. The bundle identifier
 * comes from the "PlayerSettings" resource when it loads; otherwise the hard-coded default is
 * used.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIRatingPrompt2 : UIBase
    {
        public void OnRateBtn()
        {
            string bundleIdentifier = "com.example.game";
            DataPlayerSettings settings = Resources.Load<DataPlayerSettings>("PlayerSettings");

            if (settings != null)
            {
                bundleIdentifier = settings.GetBundleIdentifier();
            }

            string fullURL = "market://details?id=" + bundleIdentifier;

            Util.Log(fullURL);
            Application.OpenURL(fullURL);

            UserDataMgr.RateRated();

            Hide();
        }
    }
}
