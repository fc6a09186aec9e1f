// Stand-in for the Android local-notifications plug-in (third-party): nothing is shown; what is scheduled
// is kept in Scheduled (by id, a new one replacing the old under the same id) until it is cancelled.
using System;
using System.Collections.Generic;

public static class NotificationsAndroid
{
    /// <summary>One notification as scheduled.</summary>
    public class Notification
    {
        public int Id;
        public string Title;
        public string Subtitle;
        public string Text;
        /// <summary>Seconds from scheduling until it is due.</summary>
        public int DelaySeconds;
        public DateTime DueUtc;
    }

    private static readonly SortedDictionary<int, Notification> g_scheduled = new SortedDictionary<int, Notification>();

    /// <summary>The notifications scheduled and not cancelled, by id.</summary>
    public static IDictionary<int, Notification> Scheduled
    {
        get { return new SortedDictionary<int, Notification>(g_scheduled); }
    }

    public static void SetupNotification(int id, string title, string subtitle, string text, int delaySeconds)
    {
        g_scheduled[id] = new Notification
        {
            Id = id,
            Title = title,
            Subtitle = subtitle,
            Text = text,
            DelaySeconds = delaySeconds,
            DueUtc = DateTime.UtcNow.AddSeconds(delaySeconds),
        };
    }

    public static void CancelNotification(int id)
    {
        g_scheduled.Remove(id);
    }
}
