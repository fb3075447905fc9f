/*
 * Base for local notifications: subclasses supply the delay, texts and minimum delay, and Schedule
 * decides whether to post or cancel through NotificationsManager. It posts only when the condition
 * holds and the delay is at least the minimum; otherwise an already scheduled notification is
 * cancelled. TrySchedule acts only while notifications are enabled in Options. It remembers the
 * id, texts and absolute target time, and rebuilds only when one of them changes or the target
 * drifts too far. Every post or cancel resets lastChange to maxLastChange, and lastChange sets the
 * debug row's colour blend.
 */
using Belnoren;
using UnityEngine;

public class NotificationInstance
{
    public bool scheduled;

    public int id;

    public int minimumTime;

    /// <summary>
    /// Seconds the new target may differ from prevTime without a rebuild; at 0, any shift of a
    /// whole second triggers a rebuild.
    /// </summary>
    public int thresholdSecondsChange;

    public float lastChange;

    private const float maxLastChange = 1f;

    private int prevId;

    private string prevTitle;

    private string prevDescription;

    /// <summary>
    /// Delay plus Tools.NowSeconds at posting time, so later calls compare absolute times.
    /// </summary>
    private long prevTime;

    public NotificationInstance(int _id, int _minimumTime)
    {
        id = _id;
        minimumTime = _minimumTime;
    }
    public virtual long GetTime() {
        return 0;
    }

    public virtual int GetMinimumTime() {
        return minimumTime;
    }

    public virtual string GetTitle() {
        return string.Empty;
    }

    public virtual string GetDescription() {
        return string.Empty;
    }

    public virtual void Schedule(bool condition = true) {
        long time = GetTime();

        if(condition && time >= GetMinimumTime())
            TrySchedule(id, GetTitle(), GetDescription(), time);
		else {
			if(scheduled)
				DeSchedule(false);
			scheduled = false;
		}
    }

    public virtual void DeSchedule(bool _done = false) {
        if(!_done)
            NotificationsManager.CancelOne(id);
        lastChange = maxLastChange;
        scheduled = false;
    }

    public virtual void TrySchedule(int _id, string _title, string _description, long _time) {
        if(Options.notificationsEnabled.content)
        if (!scheduled || _id != prevId || _title != prevTitle || _description != prevDescription || Mathf.Abs((int)(prevTime - (_time + Tools.NowSeconds()))) > thresholdSecondsChange)
        {
            prevId = _id;
            prevTitle = _title;
            prevDescription = _description;
            prevTime = _time + Tools.NowSeconds();
            NotificationsManager.BuildCustomNotification(_id, _title, _description, new System.TimeSpan(0, 0, (int)_time));
            lastChange = maxLastChange;
            scheduled = true;

            NotificationsManager.DebugAdd(_id + " " + _title + " " + _description + " " + Tools.SecondsToText((int)_time));
        }
    }

    public virtual void GUIDebug(ref float _x, ref float _y, float _width, float _height)
    {
        GUI.color = Color.Lerp(scheduled ? Color.green : Color.red, scheduled ? Color.cyan : Color.magenta, lastChange / maxLastChange);
        DebugSection.Button(ref _x, ref _y, _width * 0.1f, _height, id.ToString());
        DebugSection.Button(ref _x, ref _y, _width * 0.34f, _height, GetType() + "\n" + GeneralStats.TimeLeftToString(prevTime - Tools.NowSeconds()));
        DebugSection.Button(ref _x, ref _y, _width * 0.56f, _height, prevTitle + "\n" + prevDescription);
        GUI.color = Color.white;
    }
}
