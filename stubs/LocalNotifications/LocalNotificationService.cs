// Stand-in for the device's local notification service (the native plug-in local notifications are scheduled with): it keeps what it is given, in order, until cancelled.
using System.Collections.Generic;

namespace LocalNotifications
{
    public class ScheduledNotification
    {
        public int id;
        public string title;
        public string subtitle;
        public string ticker;
        public double delaySeconds;
        public bool repeating;
    }

    public static class LocalNotificationService
    {
        private static int _nextId = 1;

        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        /// <summary>Keeps the notification; an id of -1 asks the service for a new one.</summary>
        public static int Schedule(int id, string title, string subtitle, string ticker, double delaySeconds, bool repeating)
        {
            if (id < 0) id = _nextId++;
            Scheduled.Add(new ScheduledNotification { id = id, title = title, subtitle = subtitle, ticker = ticker, delaySeconds = delaySeconds, repeating = repeating });
            return id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}
