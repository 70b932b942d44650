using Zaltanix.Messaging;

/// <summary>
/// Lets callers write bus.Notify(new SomeEvent()): the event type is inferred. It stands in the
/// global namespace because the callers import different namespaces.
/// </summary>
public static class MessageBusExtensions
{
    public static void Notify<T>(this IMessageBus bus, T data) where T : IMessageBusEvent
    {
        bus.Notify<T>(data);
    }
}
