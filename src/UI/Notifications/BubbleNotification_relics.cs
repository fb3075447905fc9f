/*
 * Builds the relic bubble list from scratch on each call. It recycles the previous bubbles, then
 * adds one Relic bubble for each given relic whose zone is unlocked and is not the current zone.
 * The relic value goes in as the fifth argument, and the order is the distance from the current
 * zone. The list is then sorted by GetBubbleOrder.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleNotification_relics : BubbleNotificationController
{
    private int bubbleOrder;
    public static BubbleNotification_relics instance;
    private BubbleNotification actualBubble;
    private int zone;

    List<BubbleNotification> bubbles = new List<BubbleNotification>();

    List<int> slotsInUse = new List<int>();

    void Awake()
    {
        instance = this;
    }

    public override List<BubbleNotification> GetNotifications()
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            BubbleNotificationPool.RecycleBubble(bubbles[i]);
        }
        bubbles.Clear();
        
        for (int i = 0; i < RelicSystem.givenRelics.Length; i++)
        {
            // Integer division: a relic value of 9 gives zone 2, and with the current zone at 0
            // the order is 2.
            zone = RelicSystem.givenRelics[i].content / 4;
            bubbleOrder = Mathf.Abs(GeneralStats.currentZone.content - zone);

            // Zero values are skipped, and zone <= unlocked - 1 means the zone index is below the
            // number of unlocked zones.
            if (RelicSystem.givenRelics[i].content > 0 && zone != GeneralStats.currentZone.content && zone <= GeneralStats.GetZonesUnlocked() - 1)
            {
                bubbles.Add(BubbleNotificationPool.ReuseBubble(bubbleOrder, zone, BubbleNotificationType.Relic, BubbleNotificationSubType.Empty, RelicSystem.givenRelics[i].content));
                slotsInUse.Add(i);
            }
        }

        GetBubbleOrder(bubbles, false);

        return bubbles;
    }
}
