/*
 * Notification at the next local noon or midnight.
 */
using System;
using Belnoren;

public class ResetNotification : NotificationInstance
{
    public ResetNotification(int _id, int _minimumTime) : base(_id, _minimumTime) { }

    public override string GetTitle()
    {
        return Localization.GetText("notifications", 0);
    }

    public override string GetDescription()
    {
        return Localization.GetText("notifications", 1);
    }

    public override long GetTime()
    {
        long time = 0;

        // For example, at 10:30:15 this gives 1*3600 + 29*60 + 45 = 5385, landing exactly on
        // 12:00:00; the 60-minus-second term supplies that final second.
        if (DateTime.Now.Hour < 12)
            time = (11 - DateTime.Now.Hour) * 60 * 60 + (59 - DateTime.Now.Minute) * 60 + (60 - DateTime.Now.Second);
        else
            time = (23 - DateTime.Now.Hour) * 60 * 60 + (59 - DateTime.Now.Minute) * 60 + (60 - DateTime.Now.Second);

        return time;
    }
}
