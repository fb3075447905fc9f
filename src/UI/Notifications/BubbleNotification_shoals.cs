/*
 * Builds the shoal bubble list from scratch on each call for other unlocked zones that hold an
 * active, usable shoal. It first checks whether any zone has fishing progress, then scores each
 * qualifying zone and picks the bubble subtype from the shoal type. The list is ordered by
 * GetBubbleOrder and then reversed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BubbleNotification_shoals : BubbleNotificationController
{
    private int bubbleOrder;
    public static BubbleNotification_shoals instance;
    private int zone;
    private bool rodAvailable;
    
    List<BubbleNotification> bubbles = new List<BubbleNotification>();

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
        
        // Stops at the first zone with progress. If shoalTypes is empty, rodAvailable keeps its
        // value from the previous call.
        for (int i = 0; i < ShoalSystem.shoalTypes.Length; i++)
        {
            if (Fishing.GetZoneProg(i) > 0)
            {
                rodAvailable = true;
                break;
            }
            else
            {
                rodAvailable = false;
            }
        }
       
        for (int i = 0; i < ShoalSystem.shoalTypes.Length; i++)
        {
            // The shoal must exist and match its stored type, be non-negative with uses left, lie
            // outside the current zone and inside the unlocked range, and its zone state must not
            // be 1.
            if (ShoalSystem.HasShoal(i) && (int)ShoalSystem.TypeShoal(i) == ShoalSystem.shoalTypes[i].content && ShoalSystem.shoalTypes[i].content >= 0 && ShoalSystem.shoalUses[i].content > 0 && i != GeneralStats.currentZone.content && i <= GeneralStats.GetZonesUnlocked() - 1 && GeneralStats.zoneMetas[i].state.content != 1)
            {
                if (rodAvailable)
                {
                    // With type 2, current zone 0 and zone 3: 2000 + 100/3 (33) + 10 = 2043, or
                    // 2000 + 33 - 100 = 1933 when zone 3 has no progress. The distance is never
                    // zero because the current zone is excluded.
                    bubbleOrder = (ShoalSystem.shoalTypes[i].content * 1000) + 100 / Mathf.Abs(GeneralStats.currentZone.content - i) + (Fishing.GetZoneProg(i) > 0 ? 10 : -100);
                }
                else
                {
                    // Without progress anywhere, the order depends only on distance: zone 3 from
                    // zone 0 gives 33.
                    bubbleOrder = 100 / Mathf.Abs(GeneralStats.currentZone.content - i);
                }

                // Any shoal type other than these four adds no bubble.
                switch (ShoalSystem.shoalTypes[i].content)
                {
                    case (int)ShoalSystem.ShoalType.Wood:
                        bubbles.Add(BubbleNotificationPool.ReuseBubble(bubbleOrder, i, BubbleNotificationType.Shoal, BubbleNotificationSubType.Wood, i));
                        break;

                    case (int)ShoalSystem.ShoalType.Coins:
                        bubbles.Add(BubbleNotificationPool.ReuseBubble(bubbleOrder, i, BubbleNotificationType.Shoal, BubbleNotificationSubType.Coin, i));
                        break;

                    case (int)ShoalSystem.ShoalType.Shells:
                        bubbles.Add(BubbleNotificationPool.ReuseBubble(bubbleOrder, i, BubbleNotificationType.Shoal, BubbleNotificationSubType.Shell, i));
                        break;

                    case (int)ShoalSystem.ShoalType.Relic:
                        bubbles.Add(BubbleNotificationPool.ReuseBubble(bubbleOrder, i, BubbleNotificationType.Shoal, BubbleNotificationSubType.Relic, i));
                        break;
                    default:
                        break;
                }
            }
        }

        GetBubbleOrder(bubbles, false);

        // Reversing runs the list in the opposite direction to the order GetBubbleOrder leaves it
        // in.
        bubbles.Reverse();

        return bubbles;
    }
}
