namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Fires when a web service login is completed (ex: Sign In)
    /// </summary>
    public class LoginEvent : IEvent
    {
    }
}
