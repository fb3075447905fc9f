using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike the other controllers, this one keeps its bubbles across calls, adding and removing them
/// one by one.
/// </summary>
public class BubbleNotification_shipUpgrade : BubbleNotificationController
{
    private int bubbleOrder;
    public static BubbleNotification_shipUpgrade instance;
    private int upgradeToCheck;
    private BubbleNotification bubbleToRemove;
    private BubbleNotification bubbleToAdd;
    private int upgrade;

    List<BubbleNotification> bubbles = new List<BubbleNotification>();
    /// <summary>
    /// Maps each zone to the boat state seen when the player was last there. A zone's bubble is
    /// suppressed while its boat state is unchanged.
    /// </summary>
    Dictionary<int, int> zoneAndUpgradeVisited = new Dictionary<int, int>();

    void Awake()
    {
        instance = this;
    }

    public override List<BubbleNotification> GetNotifications()
    {
        // Si en la zona en la que estas hay nueva mejora sin comprar y no te has metido en la vista del barquito de esta zona, añade la notificacion.
        // Si la mejora de esa misma zona ya se la has comprado se elimina.
        // Si te metes en la zona borra la notificación de la burbuja
        
        for (int i = 0; i < GeneralStats.allBoats.Count; i++)
        {
            // The state check keeps the cost index in range. Coins and wood must both exceed the
            // costs; being equal is not enough.
            if (GeneralStats.allBoats[i].state.content <= GeneralStats.allBoats[i].r_coinCosts.Length - 1 && GeneralStats.zoneMetas[i].state.content >= 0 &&
                GeneralStats.allBoats[i].r_coinCosts[GeneralStats.allBoats[i].state.content].content < GeneralStats.coins.content &&
                GeneralStats.allBoats[i].r_woodCosts[GeneralStats.allBoats[i].state.content].content < GeneralStats.wood.content)
            {
                // Order is coin cost plus wood cost, for example 300 + 50 = 350. Find matches on
                // this order.
                bubbleOrder = GeneralStats.allBoats[i].r_coinCosts[GeneralStats.allBoats[i].state.content].content +  GeneralStats.allBoats[i].r_woodCosts[GeneralStats.allBoats[i].state.content].content;

                // A bubble is added only if this zone has not been visited at this boat state and
                // is not the current zone.
                if (!ContainsKeyValue(zoneAndUpgradeVisited, i, GeneralStats.allBoats[i].state.content) && i != GeneralStats.currentZone.content)
                {
                    bubbleToAdd = Find(bubbles, bubbleOrder, i, BubbleNotificationType.Upgrade);
                    if (bubbleToAdd == null)
                    {
                        // Esto existirá siempre que no se haya metido en la zona del barco en cuestión
                        bubbles.Add(BubbleNotificationPool.ReuseBubble(bubbleOrder, i, BubbleNotificationType.Upgrade, BubbleNotificationSubType.Empty, GeneralStats.allBoats[i].state.content, -1));
                    }
                }
                else
                {
                    bubbleToRemove = Find(bubbles, bubbleOrder, i, BubbleNotificationType.Upgrade);                    
                    bubbles.Remove(bubbleToRemove);
                    BubbleNotificationPool.RecycleBubble(bubbleToRemove);
                }
            }
            else if (GeneralStats.allBoats[i].state.content <= GeneralStats.allBoats[i].r_coinCosts.Length - 1 && GeneralStats.zoneMetas[i].state.content >= 0)
            {
                bubbleOrder = GeneralStats.allBoats[i].r_coinCosts[GeneralStats.allBoats[i].state.content].content + GeneralStats.allBoats[i].r_woodCosts[GeneralStats.allBoats[i].state.content].content;
                bubbleToRemove = Find(bubbles, bubbleOrder, i, BubbleNotificationType.Upgrade);

                if (bubbleToRemove != null)
                {
                    bubbles.Remove(bubbleToRemove);
                    BubbleNotificationPool.RecycleBubble(bubbleToRemove);
                }
            }
        }

        // With no boat present, state 0 is recorded.
        int currentBoatState = GameControl.instance.boat != null ? GameControl.instance.boat.meta.state.content : 0;

        // Recorded after the scan, so the current zone's bubble stays hidden after leaving until
        // its boat state changes.
        if (!ContainsKeyValue(zoneAndUpgradeVisited, GeneralStats.currentZone.content, currentBoatState))
        {
            if (zoneAndUpgradeVisited.TryGetValue(GeneralStats.currentZone.content, out upgrade))
            {
                // The old entry is removed first because Dictionary.Add throws on an existing key.
                zoneAndUpgradeVisited.Remove(GeneralStats.currentZone.content);
            }
            
            zoneAndUpgradeVisited.Add(GeneralStats.currentZone.content, currentBoatState);
        }

        GetBubbleOrder(bubbles, false);

        return bubbles;
    }

    /// <summary>
    /// Returns true only if the key exists and its value matches. A missing key gives false.
    /// </summary>
    public bool ContainsKeyValue(Dictionary<int, int> dictionary, int expectedKey, int expectedValue)
    {
        int value;
        // Try to get the value of the specified key from the dictionary
        if (!dictionary.TryGetValue(expectedKey, out value))
        {
            // If the key is not in the dictionary, return false
            return false;
        }

        // If the value of the key matches the expected value, return true
        return value == expectedValue;
    }

    /// <summary>
    /// Returns the first bubble matching order, zone and type, ignoring subtype, or null if none
    /// matches.
    /// </summary>
    public BubbleNotification Find(List<BubbleNotification> list, int _order, int _zone, BubbleNotificationType _type)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].order == _order && list[i].zone == _zone && list[i].type == _type)
            {
                return list[i];
            }
        }
        return null;
    }
}
