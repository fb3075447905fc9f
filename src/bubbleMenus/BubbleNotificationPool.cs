/*
 * Keeps BubbleNotification objects in two static lists, used and unused. ReuseBubble takes the
 * first unused entry, clears it, moves it to the used list and reinitializes it. If no unused
 * entry exists, it constructs a new one and records it as used. RecycleBubble returns an entry to
 * the unused list.
 */
using System;
using System.Collections.Generic;

public class BubbleNotificationPool
{
    public static List<BubbleNotification> usedBubbles = new List<BubbleNotification>();
    public static List<BubbleNotification> unUsedBubbles = new List<BubbleNotification>();

    public static BubbleNotification ReuseBubble(
        int _bubbleOrder, int _zone,
        BubbleNotificationType _type,
        BubbleNotificationSubType _subtype = BubbleNotificationSubType.Empty,
        int _suborder = -1)
    {
        if (unUsedBubbles.Count > 0)
        {
            BubbleNotification tempBubble = unUsedBubbles[0];
            tempBubble.Clear();

            unUsedBubbles.RemoveAt(0);
            usedBubbles.Add(tempBubble);

            tempBubble.Initialize(_bubbleOrder, _zone, _type, _subtype, _suborder);
            return tempBubble;
        }

        BubbleNotification newBubble = new BubbleNotification(_bubbleOrder, _zone, _type, _subtype, _suborder);
        usedBubbles.Add(newBubble);
        return newBubble;
    }

    /// <summary>
    /// This overload also sets additionalInfo, which the manager uses to pick upgrade thumbnails.
    /// </summary>
    public static BubbleNotification ReuseBubble(
        int _bubbleOrder, int _zone,
        BubbleNotificationType _type,
        BubbleNotificationSubType _subtype = BubbleNotificationSubType.Empty,
        int _additionalInfo = -1,
        int _suborder = -1)
    {
        if(unUsedBubbles.Count > 0)
        {
            BubbleNotification tempBubble = unUsedBubbles[0];
            tempBubble.Clear();

            unUsedBubbles.RemoveAt(0);
            usedBubbles.Add(tempBubble);
            
            tempBubble.Initialize(_bubbleOrder, _zone, _type, _subtype, _additionalInfo, _suborder);
            return tempBubble;
        }

        BubbleNotification newBubble = new BubbleNotification(_bubbleOrder, _zone, _type, _subtype, _additionalInfo, _suborder);
        usedBubbles.Add(newBubble);
        return newBubble;
    }

    public static void RecycleBubble(BubbleNotification bubble)
    {
        // Only bubbles tracked as used are moved, so recycling an unknown or already-recycled
        // bubble does nothing and cannot duplicate it in the unused list.
        if(usedBubbles.Contains(bubble))
        {
            usedBubbles.Remove(bubble);
            unUsedBubbles.Add(bubble);
        }

        return;
    }
}
