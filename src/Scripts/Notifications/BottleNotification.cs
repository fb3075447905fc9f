/*
 * Notification for one bottle slot. Its delay is that slot's remaining time, or -1 when
 * BottleSlots.instance is null. Schedule ignores its argument and always passes true, so only the
 * base minimum-time check decides.
 */
using Belnoren;

public class BottleNotification : NotificationInstance
{
    private int index = 0;

    public BottleNotification(int _id, int _minimumTime, int _index) : base(_id, _minimumTime) 
    {
        index = _index;
    }

    public override string GetTitle()
    {
        return Localization.GetText("notifications", 4);
    }

    public override string GetDescription()
    {
        return Localization.GetText("notifications", 5);
    }

    public override long GetTime()
    {
        return BottleSlots.instance != null ? BottleSlots.instance.TimeLeftSlot(index) : -1;
    }

    public override void Schedule(bool _force = false)
    {
        base.Schedule(true);
    }
}
