using Zaltanix.Messaging;
using zaltanix.coreserver.calls;

namespace Zaltanix.Server.Engine.Events
{
    /// <summary>
    /// Notified on the global bus when the server accepted a call; Reply is the raw reply.
    /// </summary>
    public class CallSuccessEvent : IMessageBusEvent
    {
        public readonly CallBase Call;
        public readonly string Reply;

        public CallSuccessEvent(CallBase call, string reply)
        {
            Call = call;
            Reply = reply;
        }
    }
}
