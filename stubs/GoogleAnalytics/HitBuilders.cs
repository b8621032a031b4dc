// Stand-in for the Google Analytics V3 plugin: the hit builders, which keep their fields and describe the hit.
public abstract class HitBuilder<T> where T : HitBuilder<T>
{
	string campaignName, campaignSource, campaignMedium, campaignKeyword, campaignContent, campaignID;

	/// <summary>
	/// The plugin's builders also have getters such as GetCampaignName, plus custom dimensions and
	/// metrics. This stub has only the setters, and their values go nowhere except the text that
	/// HitText builds.
	/// </summary>
	public T SetCampaignName(string campaignName) { this.campaignName = campaignName; return (T)this; }
	public T SetCampaignSource(string campaignSource) { this.campaignSource = campaignSource; return (T)this; }
	public T SetCampaignMedium(string campaignMedium) { this.campaignMedium = campaignMedium; return (T)this; }
	public T SetCampaignKeyword(string campaignKeyword) { this.campaignKeyword = campaignKeyword; return (T)this; }
	public T SetCampaignContent(string campaignContent) { this.campaignContent = campaignContent; return (T)this; }
	public T SetCampaignID(string campaignID) { this.campaignID = campaignID; return (T)this; }

	/// <summary>One line: the hit, then its campaign fields when any is set.</summary>
	internal string HitText()
	{
		string text = Describe();
		string campaign = string.Join("|", campaignName, campaignSource, campaignMedium, campaignKeyword, campaignContent, campaignID);
		return campaign == "|||||" ? text : text + " campaign=" + campaign;
	}

	protected abstract string Describe();
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
	string screenName;

	public AppViewHitBuilder SetScreenName(string screenName) { this.screenName = screenName; return this; }

	protected override string Describe() { return "screen " + screenName; }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	string eventCategory, eventAction, eventLabel;
	long eventValue;

	public EventHitBuilder SetEventCategory(string eventCategory) { this.eventCategory = eventCategory; return this; }
	public EventHitBuilder SetEventAction(string eventAction) { this.eventAction = eventAction; return this; }
	public EventHitBuilder SetEventLabel(string eventLabel) { this.eventLabel = eventLabel; return this; }
	public EventHitBuilder SetEventValue(long eventValue) { this.eventValue = eventValue; return this; }

	protected override string Describe() { return "event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + eventValue; }
}

public class ExceptionHitBuilder : HitBuilder<ExceptionHitBuilder>
{
	string exceptionDescription;
	bool fatal;

	public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription) { this.exceptionDescription = exceptionDescription; return this; }
	public ExceptionHitBuilder SetFatal(bool fatal) { this.fatal = fatal; return this; }

	protected override string Describe() { return "exception " + exceptionDescription + (fatal ? " (fatal)" : ""); }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
	string timingCategory, timingName, timingLabel;
	long timingInterval;

	public TimingHitBuilder SetTimingCategory(string timingCategory) { this.timingCategory = timingCategory; return this; }
	public TimingHitBuilder SetTimingInterval(long timingInterval) { this.timingInterval = timingInterval; return this; }
	public TimingHitBuilder SetTimingName(string timingName) { this.timingName = timingName; return this; }
	public TimingHitBuilder SetTimingLabel(string timingLabel) { this.timingLabel = timingLabel; return this; }

	protected override string Describe() { return "timing " + timingCategory + "/" + timingInterval + "/" + timingName + "/" + timingLabel; }
}

public class SocialHitBuilder : HitBuilder<SocialHitBuilder>
{
	string socialNetwork, socialAction, socialTarget;

	public SocialHitBuilder SetSocialNetwork(string socialNetwork) { this.socialNetwork = socialNetwork; return this; }
	public SocialHitBuilder SetSocialAction(string socialAction) { this.socialAction = socialAction; return this; }
	public SocialHitBuilder SetSocialTarget(string socialTarget) { this.socialTarget = socialTarget; return this; }

	protected override string Describe() { return "social " + socialNetwork + "/" + socialAction + "/" + socialTarget; }
}
