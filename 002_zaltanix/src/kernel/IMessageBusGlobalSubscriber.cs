using System;
using System.Collections.Generic;
using Zaltanix.Messaging;

namespace Zaltanix.Kernel
{
    /// <summary>
    /// The kernel-wide bus: it lives as long as the Kernel. Subscriptions made through
    /// SubscribeToGlobalBus are the kernel's own and hold across a restart; ClearAll (TaskStopKernel)
    /// removes the others.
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
        /// <summary>The kernel-wide subscriptions, subscribed again after ClearAll.</summary>
        private readonly List<(Type type, Action<IMessageBusEvent> handler, Action subscribe)> _global = new List<(Type, Action<IMessageBusEvent>, Action)>();

        public void SubscribeToGlobalBus<T>(Action<IMessageBusEvent> handlerToAdd)
        {
            Subscribe<T>(handlerToAdd);
            _global.Add((typeof(T), handlerToAdd, () => Subscribe<T>(handlerToAdd)));
        }

        public void UnSubscribeFromGlobalBus<T>(Action<IMessageBusEvent> handlerToRemove)
        {
            UnSubscribe<T>(handlerToRemove);
            int i = _global.FindLastIndex(g => g.type == typeof(T) && g.handler == handlerToRemove);
            if (i >= 0) _global.RemoveAt(i);
        }

        public new void ClearAll()
        {
            base.ClearAll();
            foreach (var g in _global) g.subscribe();
        }
    }
}
