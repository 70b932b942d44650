using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    /// <summary>
    /// Message bus event notified once login or register succeeded.
    /// </summary>
    public struct LoginOkEvent : IMessageBusEvent
    {
    }
}
