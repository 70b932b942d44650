namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// When the user opens the app via a notification
    /// </summary>
    public class OpenedFromPushNotificationEvent : IEvent
    {
    }
}
