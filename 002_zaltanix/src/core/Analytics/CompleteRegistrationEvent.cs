namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// Fires when a registration is completed (ex: Sign Up)
    /// </summary>
    public class CompleteRegistrationEvent : IEvent
    {
    }
}
