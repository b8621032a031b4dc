// Stand-in for the Google Analytics V3 plugin: hits are queued as text lines and DispatchHits writes them to the log.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	readonly List<string> hits = new List<string>();

	/// <summary>
	/// The plugin's StartSession begins a new session on its tracker; this only queues a text line,
	/// which is logged at the next DispatchHits.
	/// </summary>
	public void StartSession() { hits.Add("session start"); }

	/// <summary>Writes every queued hit to the log, one line each, and empties the queue.</summary>
	public void DispatchHits()
	{
		foreach (string hit in hits)
			Debug.Log("GA hit: " + hit);
		hits.Clear();
	}

	public void LogScreen(string title) { LogScreen(new AppViewHitBuilder().SetScreenName(title)); }

	public void LogScreen(AppViewHitBuilder builder) { hits.Add(builder.HitText()); }

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
	}

	public void LogEvent(EventHitBuilder builder) { hits.Add(builder.HitText()); }

	public void LogException(string exceptionDescription, bool isFatal)
	{
		LogException(new ExceptionHitBuilder().SetExceptionDescription(exceptionDescription).SetFatal(isFatal));
	}

	public void LogException(ExceptionHitBuilder builder) { hits.Add(builder.HitText()); }

	public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
	{
		LogTiming(new TimingHitBuilder().SetTimingCategory(timingCategory).SetTimingInterval(timingInterval).SetTimingName(timingName).SetTimingLabel(timingLabel));
	}

	public void LogTiming(TimingHitBuilder builder) { hits.Add(builder.HitText()); }

	public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
	{
		LogSocial(new SocialHitBuilder().SetSocialNetwork(socialNetwork).SetSocialAction(socialAction).SetSocialTarget(socialTarget));
	}

	public void LogSocial(SocialHitBuilder builder) { hits.Add(builder.HitText()); }
}
