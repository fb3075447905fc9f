/*
 * Keeps a static list of notification instances and drives their scheduling through the plugin's
 * Android notification API. Initialize fills the list once and then calls Remake. Remake clears
 * shown notifications, cancels pending ones and resets every instance, then asks each one to
 * schedule itself. Update must be fed frame time after Initialize, and about once per accumulated
 * second it asks each instance to schedule again. The other static methods build and schedule
 * single notifications directly, or cancel one by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;

public static class NotificationsManager {

    /// <summary>
    /// Filled only by Initialize and null until then, so Remake, Update, CancelAll and ClearAll
    /// throw a NullReferenceException if they run first.
    /// </summary>
    public static List<NotificationInstance> notifs = null;

    /// <summary>
    /// Seconds left until Update's next rescheduling pass. It starts at zero, so the first Update
    /// with a positive delta runs a pass at once.
    /// </summary>
    static float timer = 0;

    public static void Initialize() {
        // The null check stops repeated Initialize calls from adding duplicate instances; later
        // calls only rebuild the schedule through Remake.
        if (notifs == null) {
            notifs = new List<NotificationInstance>(32);

            notifs.Add(new NotificationFixed(100, 10, 86400, "notifications", 10, 11, 3600));
            notifs.Add(new NotificationFixed(101, 10, 259200, "notifications", 12, 13, 3600));
            notifs.Add(new NotificationFixed(102, 10, 604800, "notifications", 14, 15, 3600));
            notifs.Add(new NotificationFixed(103, 10, 1209600, "notifications", 16, 17, 3600));
            notifs.Add(new NotificationFixed(104, 10, 2419200, "notifications", 18, 19, 3600));
            notifs.Add(new RelicNotification(40, 10));
            notifs.Add(new ResetNotification(5, 10));
            notifs.Add(new RepairNotification(90, 10));
            // The three bottle entries differ only in their first and last constructor arguments.
            notifs.Add(new BottleNotification(50, 10, 0));
            notifs.Add(new BottleNotification(51, 10, 1));
            notifs.Add(new BottleNotification(52, 10, 2));

        }

        Remake();
    }

    public static void Remake() {

        // ClearAll runs first and marks every instance unscheduled. CancelAll then removes pending
        // platform notifications and calls DeSchedule(true) on each, so the Schedule(true) loop
        // starts from an emptied state.
        ClearAll();
        CancelAll();
        foreach (NotificationInstance n in notifs) n.Schedule(true);
    }

    public static void Update(float deltaTime) {
        timer -= deltaTime;
        if (timer < 0) {
            // Every instance is asked to Schedule(true) on each pass. Resetting timer to 1 means
            // that with 0.5 second deltas a pass runs every second call.
            for (int i = notifs.Count - 1; i >= 0; i--) notifs[i].Schedule(true);
            timer = 1;
        }
    }

    /// <summary>
    /// The id, title and body go both to the builder constructor and to its setters, and _delay
    /// sets how long until it fires. An empty long array is passed as the vibration pattern.
    /// </summary>
    public static void BuildCustomNotification(
    int _id,
    string _title,
    string _body,
    System.TimeSpan _delay) {
        System.TimeSpan notificationFireTime = _delay;

        Area730.Notifications.NotificationBuilder nb = new Area730.Notifications.NotificationBuilder(_id, _title, _body);
        nb
            .setVibrate(new long[0])
            .setAlertOnlyOnce(true)
            .setDelay(_delay)
            .setSmallIcon("ic_stat")
            .setLargeIcon("ic_launcher")
            .setAutoCancel(true)
            .setGroup("com.fendalor.sailorcats.DEFAULT")
            .setColor("#B30000")
            .setId(_id)
            .setTitle(_title)
            .setBody(_body)
        ;

        Area730.Notifications.AndroidNotifications.scheduleNotification(nb.build());
    }

    /// <summary>
    /// Schedules a notification with fixed text and id 1 that fires three seconds after the call.
    /// </summary>
    public static void CustomizedNotification() {
        int id = 1;
        string title = "New notification";
        string message = "You have some unfinished business!";
        TimeSpan delay = new TimeSpan(0, 0, 3);

        Area730.Notifications.NotificationBuilder nb = new Area730.Notifications.NotificationBuilder(id, title, message);
        nb
                .setVibrate(new long[0])
                .setTicker("New notification from your app!")
                .setDefaults(-1)
                .setAlertOnlyOnce(true)
                .setDelay(delay)
                .setAutoCancel(true)
                .setGroup("Group 1")
                .setColor("#B30000")
            ;

        Area730.Notifications.AndroidNotifications.scheduleNotification(nb.build());
    }

    /// <summary>
    /// Schedules a repeating notification with id 1: first after five minutes, then every ten
    /// minutes. CustomizedNotification and CustomIconsAndSound use the same id.
    /// </summary>
    public static void RepetitiveNotification() {
        int id = 1;
        string title = "New repeating notification";
        string message = "You have some unfinished business!";
        TimeSpan delay = new TimeSpan(0, 5, 0);
        TimeSpan interval = new TimeSpan(0, 10, 0);

        Area730.Notifications.NotificationBuilder nb = new Area730.Notifications.NotificationBuilder(id, title, message);
        nb
                .setVibrate(new long[0])
                .setDelay(delay)
                .setRepeating(true)
                .setInterval(interval)
            ;

        Area730.Notifications.AndroidNotifications.scheduleNotification(nb.build());
    }

    /// <summary>
    /// Schedules a notification with id 1 after five minutes, using named small and large icons and
    /// a named sound.
    /// </summary>
    public static void CustomIconsAndSound() {
        int id = 1;
        string title = "Custom icon and sound";
        string message = "You have some unfinished business!";
        TimeSpan delay = new TimeSpan(0, 5, 0);

        Area730.Notifications.NotificationBuilder nb = new Area730.Notifications.NotificationBuilder(id, title, message);
        nb
                .setVibrate(new long[0])
                .setDelay(delay)
                .setSmallIcon("mySmallIcon")
                .setLargeIcon("myLargeIcon")
                .setSound("mySound")
            ;

        Area730.Notifications.AndroidNotifications.scheduleNotification(nb.build());
    }

    /// <summary>
    /// Looks up a builder by its name in the plugin; a null result is logged as an error and
    /// nothing is scheduled.
    /// </summary>
    public static void ScheduleCreatedInEditor(string notificationName) {
        Area730.Notifications.NotificationBuilder nb = Area730.Notifications.AndroidNotifications.GetNotificationBuilderByName(notificationName);

        Debug.Log("#### BUILDER CREATED");
        if (nb != null) {
            Area730.Notifications.Notification not = nb.build();

            Area730.Notifications.AndroidNotifications.scheduleNotification(not);

            Debug.Log("#### NOTIFICATION SCHEDULED ");
        }
        else {
            Debug.LogError("Notification with name " + notificationName + " wasn't found");
        }
    }

    /// <summary>
    /// Cancels every pending notification at the plugin level, then lets each instance reset itself
    /// through DeSchedule(true).
    /// </summary>
    public static void CancelAll() {
        Area730.Notifications.AndroidNotifications.cancelAll();
        DebugErase();
        foreach (NotificationInstance n in notifs) n.DeSchedule(true);
    }

    /// <summary>
    /// Removes notifications already on display and sets each instance's scheduled flag directly,
    /// without calling DeSchedule.
    /// </summary>
    public static void ClearAll() {
        Area730.Notifications.AndroidNotifications.clearAll();
        foreach (NotificationInstance n in notifs) n.scheduled = false;
        DebugErase();
    }

    /// <summary>
    /// Cancels only at the plugin level by id; no instance's scheduled flag changes here.
    /// </summary>
    public static void CancelOne(int _id) {
        Area730.Notifications.AndroidNotifications.cancelNotification(_id);
        DebugAdd("DESCHEDULE " + _id);
    }

    public static void DebugAdd(string _string) {
    }

    public static void DebugErase() {
    }

}
