/*
 * Immutable message-bus event that carries the integer error code of a failed sync.
 */
using Zaltanix.Messaging;

namespace zaltanix.corebase
{
    public struct SyncErrorEvent : IMessageBusEvent
    {
        public readonly int ErrorCode;

        public SyncErrorEvent(int erroCode)
        {
            ErrorCode = erroCode;
        }
    }
}
