using System;
using Zaltanix.Messaging;

namespace Zaltanix.Kernel
{
    /// <summary>
    /// The kernel-wide bus: it lives as long as the Kernel, so its subscriptions outlive scene
    /// changes until TaskStopKernel clears them.
    /// </summary>
    public interface IMessageBusGlobalSubscriber : IMessageBus
    {
        void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> handlerToAdd);

        void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> handlerToRemove);
    }

    /// <summary>
    /// The one bus of the kernel; scene code reaches the same instance as IMessageBus.
    /// </summary>
    public class GlobalMessageBus : MessageBus, IMessageBusGlobalSubscriber
    {
        public void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> handlerToAdd)
        {
            Subscribe<T>(handlerToAdd);
        }

        public void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> handlerToRemove)
        {
            UnSubscribe<T>(handlerToRemove);
        }
    }
}
