/*
 * Notification for the unlocked zone whose remaining time ends soonest. Schedule chooses the zone
 * and stores it in currentSelected, which GetTime and GetDescription read, so Schedule must run
 * before them.
 */
using Belnoren;

public class RepairNotification : NotificationInstance
{
    private int currentSelected = -1;

    public RepairNotification(int _id, int _minimumTime) : base(_id, _minimumTime) { }

    public override string GetTitle()
    {
        return Localization.GetText("notifications", 8);
    }
    public override string GetDescription()
    {
        return Localization.GetText("notifications", 9).Replace("{0}", GeneralStats.zoneMetas[currentSelected].boat.slots[0].cat != null ? GeneralStats.zoneMetas[currentSelected].boat.slots[0].cat.GetName() : Localization.GetText("notifications", 20));
    }

    public override long GetTime()
    {
        return currentSelected < 0 || Fishing.GetZoneProg(currentSelected) > 0f ? -1 : Fishing.GetZoneTimeLeft(currentSelected);
    }

    public override void Schedule(bool _force = false)
    {
        int selected = -1;
        int lastTime = int.MaxValue;

        // Zones with progress above zero count as -1. The smallest time strictly above the minimum
        // wins, and ties keep the lower index. If nothing matches, selected stays -1 and the base
        // cancels.
        for (int i = 0; i < GeneralStats.GetZonesUnlocked(); i++)
        {
            int seconds = Fishing.GetZoneProg(i) <= 0 ? Fishing.GetZoneTimeLeft(i) : -1;
            if (seconds > GetMinimumTime() && seconds < lastTime)
            {
                selected = i;
                lastTime = seconds;
            }
        }

        currentSelected = selected;

        base.Schedule(selected >= 0);
    }
}
