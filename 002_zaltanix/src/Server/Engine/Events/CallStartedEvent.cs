using Zaltanix.Messaging;
using zaltanix.coreserver.calls;

namespace Zaltanix.Server.Engine.Events
{
    /// <summary>
    /// Notified on the global bus when the engine sends a call.
    /// </summary>
    public class CallStartedEvent : IMessageBusEvent
    {
        public readonly CallBase Call;

        public CallStartedEvent(CallBase call)
        {
            Call = call;
        }
    }
}
