// Stand-in for Area730 Android Local Notifications: scheduled notifications are kept in AndroidNotifications.scheduled (by id) and logged; cancel and clear remove them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Area730.Notifications
{
	public class Notification
	{
		public int id;
		public string title, body;
		public TimeSpan delay, interval;
		public bool repeating;
		public DateTime fireTime;
		public Dictionary<string, object> options = new Dictionary<string, object>();

		internal Notification Copy()
		{
			Notification copy = (Notification)MemberwiseClone();
			copy.options = new Dictionary<string, object>(options);
			return copy;
		}

		public override string ToString()
		{
			return "#" + id + " \"" + title + "\" at " + fireTime.ToString("s") + (repeating ? " every " + interval : "");
		}
	}

	public class NotificationBuilder
	{
		readonly Notification n = new Notification();

		public NotificationBuilder(int _id, string _title, string _body) { n.id = _id; n.title = _title; n.body = _body; }

		public NotificationBuilder setId(int _id) { n.id = _id; return this; }
		public NotificationBuilder setTitle(string _title) { n.title = _title; return this; }
		public NotificationBuilder setBody(string _body) { n.body = _body; return this; }
		public NotificationBuilder setDelay(TimeSpan _delay) { n.delay = _delay; return this; }
		public NotificationBuilder setRepeating(bool _repeating) { n.repeating = _repeating; return this; }
		public NotificationBuilder setInterval(TimeSpan _interval) { n.interval = _interval; return this; }
		public NotificationBuilder setVibrate(long[] _pattern) { return Option("vibrate", _pattern); }
		public NotificationBuilder setAlertOnlyOnce(bool _once) { return Option("alertOnlyOnce", _once); }
		public NotificationBuilder setSmallIcon(string _icon) { return Option("smallIcon", _icon); }
		public NotificationBuilder setLargeIcon(string _icon) { return Option("largeIcon", _icon); }
		public NotificationBuilder setAutoCancel(bool _auto) { return Option("autoCancel", _auto); }
		public NotificationBuilder setGroup(string _group) { return Option("group", _group); }
		public NotificationBuilder setColor(string _color) { return Option("color", _color); }
		public NotificationBuilder setTicker(string _ticker) { return Option("ticker", _ticker); }
		public NotificationBuilder setDefaults(int _defaults) { return Option("defaults", _defaults); }
		public NotificationBuilder setSound(string _sound) { return Option("sound", _sound); }

		NotificationBuilder Option(string _name, object _value) { n.options[_name] = _value; return this; }

		public Notification build() { return n.Copy(); }
	}

	public static class AndroidNotifications
	{
		public static readonly Dictionary<int, Notification> scheduled = new Dictionary<int, Notification>();

		static AndroidNotifications() { Engine.onReset += () => scheduled.Clear(); }

		// A notification scheduled with the id of another replaces it, as on Android.
		public static void scheduleNotification(Notification _notification)
		{
			_notification.fireTime = DateTime.Now + _notification.delay;
			// Unlike the plugin, which hands the notification to Android to be shown at its time,
			// this stub never shows anything; it only keeps the notification in scheduled and logs
			// it.
			scheduled[_notification.id] = _notification;
			Debug.Log("Notifications: scheduled " + _notification);
		}

		// Builders are made in the plugin's editor window; none were made here.
		public static NotificationBuilder GetNotificationBuilderByName(string _name) { return null; }

		public static void cancelNotification(int _id)
		{
			if (scheduled.Remove(_id)) Debug.Log("Notifications: cancelled #" + _id);
		}

		public static void cancelAll()
		{
			Debug.Log("Notifications: cancelled all (" + scheduled.Count + ")");
			scheduled.Clear();
		}

		// Clears the shown ones: those whose time has come and that do not repeat.
		public static void clearAll()
		{
			foreach (Notification shown in scheduled.Values.Where(x => !x.repeating && x.fireTime <= DateTime.Now).ToList()) scheduled.Remove(shown.id);
			Debug.Log("Notifications: cleared the shown ones");
		}
	}
}
