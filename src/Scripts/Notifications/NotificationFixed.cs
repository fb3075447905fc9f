/*
 * Notification with a constant delay and localized texts picked by section and index. Because the
 * delay never shrinks, each Schedule moves the target to now plus delay, and the notification is
 * rebuilt once that shift exceeds the threshold.
 */
using Belnoren;

public class NotificationFixed : NotificationInstance
{
	private int delay;

	private string localizationSection;

	private int localizationTitle;

	private int localizationDescription;

	public NotificationFixed(int _id, int _minimumTime, int _delay, string _section, int _title, int _description, int _threshold = 0) : base(_id, _minimumTime)
	{
		delay = _delay;
		localizationSection = _section;
		localizationTitle = _title;
		localizationDescription = _description;
		thresholdSecondsChange = _threshold;
	}

	public override long GetTime()
	{
		return delay;
	}

	public override string GetTitle()
	{
		return Localization.GetText(localizationSection, localizationTitle);
	}

	public override string GetDescription()
	{
		return Localization.GetText(localizationSection, localizationDescription);
	}
}
