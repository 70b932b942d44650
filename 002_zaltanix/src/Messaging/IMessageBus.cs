using System;

namespace Zaltanix.Messaging
{
    /// <summary>
    /// Marker for everything sent through a message bus.
    /// </summary>
    public interface IMessageBusEvent
    {
    }

    /// <summary>
    /// Handlers subscribe by event type; Notify calls the handlers of type T.
    /// </summary>
    public interface IMessageBus
    {
        void Subscribe<T>(Action<IMessageBusEvent> handlerToAdd);

        void UnSubscribe<T>(Action<IMessageBusEvent> handlerToRemove);

        bool Contains<T>();

        void Notify<T>(IMessageBusEvent data);

        int Count();

        void Clear();

        void ClearAll();
    }
}
