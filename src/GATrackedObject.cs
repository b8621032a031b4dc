/*
 * Sends a fixed set of Google Analytics hits once, on the first frame after Start has opened a
 * session. Each hit kind (screen, event, exception, timing and social) is logged twice: once
 * through the argument overload and once through the matching hit builder. One more timing hit
 * carries campaign fields, and DispatchHits is called last. The googleAnalytics reference must be
 * assigned before Start runs, because Start calls into it directly.
 */
using UnityEngine;

public class GATrackedObject : MonoBehaviour
{
    public GoogleAnalyticsV3 googleAnalytics;
    private bool sessionStarted, eventsCalled;

    void Start()
    {
        googleAnalytics.StartSession();

        sessionStarted = true;
    }

    void Update()
    {
        // sessionStarted holds this block off until Start has run, and eventsCalled limits it to
        // one run per component lifetime.
        if (sessionStarted && !eventsCalled)
        {
			googleAnalytics.LogScreen("Main Menu");
			googleAnalytics.LogScreen(new AppViewHitBuilder().SetScreenName ("Main Menu"));
			
			googleAnalytics.LogEvent ("Achievement", "Unlocked", "Slay 10 dragons", 5);
			googleAnalytics.LogEvent (new EventHitBuilder ().SetEventCategory ("Achievement").SetEventAction ("Unlocked").SetEventLabel ("Slay 10 dragons").SetEventValue (5));

			googleAnalytics.LogException ("Incorrect input exception", true);
			googleAnalytics.LogException (new ExceptionHitBuilder ().SetExceptionDescription ("Incorrect input exception").SetFatal (true));
			
			googleAnalytics.LogTiming ("Loading", 50, "Main Menu", "First Load");
			googleAnalytics.LogTiming (new TimingHitBuilder ().SetTimingCategory ("Loading").SetTimingInterval (50).SetTimingName ("Main Menu").SetTimingLabel ("First load"));

			googleAnalytics.LogSocial ("twitter", "retweet", "twitter.com/googleanalytics/status/482210840234295296");
			googleAnalytics.LogSocial (new SocialHitBuilder ().SetSocialNetwork ("Twitter").SetSocialAction ("Retweet").SetSocialTarget ("twitter.com/googleanalytics/status/482210840234295296"));
			
			// All google analytics hits support campaign tracking
			googleAnalytics.LogTiming (new TimingHitBuilder().SetTimingCategory("Loading").SetTimingInterval(50).SetTimingName("Main Menu").SetTimingLabel("First load")
			                          .SetCampaignName("Summer Campaign")	// e.g. &cn - CampaignName
			                          .SetCampaignSource("google")			// e.g. &cs - CampaignSource Google
			                          .SetCampaignMedium("cpc")				// e.g. &cm - CampaignMedium CPC
			                          .SetCampaignKeyword("games")			// e.g. &ck - Keyword
			                          .SetCampaignContent("Free power ups")	// e.g. &cc - Content
			                          .SetCampaignID("Summer1")				// e.g. &ci - CampaignID
			                          );
	
			googleAnalytics.DispatchHits();

			// Set after dispatch, so every later frame skips the whole block.
			eventsCalled = true;
        }
    }
}
