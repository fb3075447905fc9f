/*
 * Describes one notification bubble with its type, subtype, zone, order, an optional suborder and
 * extra info; -1 and Empty mean unset. The Initialize overloads fill an instance so pooled bubbles
 * can be reused, Clear returns every field to unset, and Compare decides whether two bubbles stand
 * for the same notification.
 */
using System;

public enum BubbleNotificationType { Empty, Bar, BoatInfo, Shoal, Upgrade, MapQuest, Relic, MoonStone, Zones, RelicMoonStone, Tuto}
public enum BubbleNotificationSubType { Empty, Shell, Relic, Wood, Coin}

[Serializable]
public class BubbleNotification
{
    public BubbleNotificationSubType subtype;
    public int order = -1;
    public int zone = -1;
    public BubbleNotificationType type = BubbleNotificationType.Empty;
    public int suborder = -1;
    public int additionalInfo = -1;

    /// <summary>
    /// A call with exactly five arguments binds here rather than to the six-parameter overload, so
    /// the fifth value becomes the suborder and additionalInfo stays -1.
    /// </summary>
    public BubbleNotification(int _order, int _zone, BubbleNotificationType _type, BubbleNotificationSubType _subtype = BubbleNotificationSubType.Empty, int _suborder = -1)
    {
        Initialize(_order, _zone, _type, _subtype, _suborder);
    }
    
    public BubbleNotification()
    { }

    public BubbleNotification(int _order, int _zone, BubbleNotificationType _type, BubbleNotificationSubType _subtype = BubbleNotificationSubType.Empty, int _additionalInfo = -1, int _suborder = -1)
    {
        Initialize(_order, _zone, _type, _subtype, _additionalInfo, _suborder);
    }

    /// <summary>
    /// Leaves additionalInfo untouched, so a reused instance keeps its old value unless Clear ran
    /// first.
    /// </summary>
    public void Initialize(int _order, int _zone, BubbleNotificationType _type, BubbleNotificationSubType _subtype = BubbleNotificationSubType.Empty, int _suborder = -1)
    {
        order = _order;
        zone = _zone;
        type = _type;
        subtype = _subtype;
        suborder = _suborder;
    }

    public void Initialize(int _order, int _zone, BubbleNotificationType _type, BubbleNotificationSubType _subtype = BubbleNotificationSubType.Empty, int _additionalInfo = -1, int _suborder = -1)
    {
        order = _order;
        zone = _zone;
        type = _type;
        subtype = _subtype;
        additionalInfo = _additionalInfo;
        suborder = _suborder;
    }

    public void Clear() {
        order = -1;
        zone = -1;
        type = BubbleNotificationType.Empty;
        subtype = BubbleNotificationSubType.Empty;
        suborder = -1;
        additionalInfo = -1;
    }

    /// <summary>
    /// Compares by order when this bubble has no suborder, and by suborder instead when it has one;
    /// additionalInfo is ignored. For example, two bubbles with suborder 2 and orders 5 and 9
    /// match. Only this side's suborder picks the rule.
    /// </summary>
    public bool Compare(BubbleNotification bubble) {
        if (suborder < 0 && order != bubble.order)
            return false;

        if (zone != bubble.zone)
            return false;

        if (type != bubble.type)
            return false;

        if (subtype != bubble.subtype)
            return false;

        if (suborder >= 0 && suborder != bubble.suborder)
            return false;

        return true;
    }
}
