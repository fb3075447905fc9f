/*
 * Serves as the base for the notification sources that the manager polls. Here GetNotifications
 * returns null. GetBubbleOrder sorts ascending by order in place, and both branches do the same.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BubbleNotificationController : MonoBehaviour
{
    public virtual void GetBubbleOrder(List<BubbleNotification> _bubbles, bool checkSuborder = false)
    {
        if (!checkSuborder)
            _bubbles.Sort((BubbleNotification bubble1, BubbleNotification bubble2) => { return bubble1.order.CompareTo(bubble2.order); });
        else
            _bubbles.Sort((BubbleNotification bubble1, BubbleNotification bubble2) => { return bubble1.order.CompareTo(bubble2.order); });
    }

    public virtual List<BubbleNotification> GetNotifications()
    {
        return null;
    }
}
