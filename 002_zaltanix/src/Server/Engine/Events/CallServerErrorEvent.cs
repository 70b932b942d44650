using Zaltanix.Messaging;
using zaltanix;
using zaltanix.coreserver.calls;

namespace Zaltanix.Server.Engine.Events
{
    /// <summary>
    /// Notified on the global bus when a call failed with an error code, from the server or
    /// ConnectionError after the last try.
    /// </summary>
    public class CallServerErrorEvent : IMessageBusEvent
    {
        public readonly CallBase Call;
        public readonly int ErrorCode;
        public readonly string Reply;

        public string ErrorId => ErrorCodesInverse.GetStringFromCode(ErrorCode, ErrorCode.ToString());

        public CallServerErrorEvent(CallBase call, int errorCode, string reply)
        {
            Call = call;
            ErrorCode = errorCode;
            Reply = reply;
        }
    }
}
