using System;
using Zaltanix.Messaging;
using zaltanix.coreserver.calls;

namespace Zaltanix.Server.Engine.Events
{
    /// <summary>
    /// Notified on the global bus when the client could not process a reply.
    /// </summary>
    public class CallClientErrorEvent : IMessageBusEvent
    {
        public readonly CallBase Call;
        public readonly Exception Exception;
        public readonly string Reply;

        public CallClientErrorEvent(CallBase call, Exception exception, string reply)
        {
            Call = call;
            Exception = exception;
            Reply = reply;
        }
    }
}
