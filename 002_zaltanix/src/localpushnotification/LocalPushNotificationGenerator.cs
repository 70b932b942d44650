using LocalNotifications;
using UnityEngine;

namespace zaltanix.localpushnotification
{
    /// <summary>
    /// Schedules the game's local notifications on the device when the game goes to the background,
    /// and cancels them when it comes back. The game says which ones in GenerateNotifications.
    /// </summary>
    public abstract class LocalPushNotificationGenerator : MonoBehaviour
    {
        public abstract PendingNotification[] GenerateNotifications();

        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                LocalNotificationService.CancelAll();
                return;
            }

            PendingNotification[] notifications = GenerateNotifications();
            if (notifications == null)
                return;
            foreach (PendingNotification notification in notifications)
            {
                LocalNotificationService.Schedule(notification.id, notification.title, notification.subtitle,
                    notification.ticker, notification.delaySeconds, notification.repeating);
            }
        }
    }
}
