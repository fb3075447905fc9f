/*
 * Notification at a fixed absolute time in seconds. The delay is that time minus now. Once that
 * reaches zero or goes negative, Schedule removes the instance from NotificationsManager.notifs
 * instead of scheduling it.
 */
using Belnoren;

public class NotificationDate : NotificationInstance
{
	private long date;

	public NotificationDate(int _id, int _minimumTime, long _date, int _threshold = 0) : base(_id, _minimumTime)
	{
		date = _date;
		thresholdSecondsChange = _threshold;
	}

	public override long GetTime()
	{
		return date - Tools.NowSeconds();
	}

	public override string GetTitle()
	{
		return "TITLE TEST";
	}

	public override string GetDescription()
	{
		return "Body test.";
	}

	public override void Schedule(bool condition = true)
	{
		if (GetTime() > 0)
			base.Schedule(condition);
		else
			NotificationsManager.notifs.Remove(this);
	}
}
