/*
 * Notification at the next relic time: stored start plus random offset minus now. It is scheduled
 * only while nextCat is non-negative, and nextCat encodes zone and slot; for example, 9 is zone 2,
 * slot 1.
 */
using System;
using Belnoren;

public class RelicNotification : NotificationInstance
{
	public RelicNotification(int _id, int _minimumTime) : base(_id, _minimumTime) {}

	public override string GetTitle()
	{
		return Localization.GetText("notifications", 21);
	}

	public override string GetDescription()
	{
		return Localization.GetText("notifications", 22).Replace("{0}", GeneralStats.zoneMetas[RelicSystem.nextCat.content / 4].boat.slots[RelicSystem.nextCat.content % 4].cat.GetName());
	}

    public override void Schedule(bool _condition = true)
    {
        base.Schedule(RelicSystem.nextCat.content >= 0);
    }

    public override long GetTime()
	{
		return RelicSystem.initialPoint.content + RelicSystem.randomSecond.content - Tools.NowSeconds();
	}

}
