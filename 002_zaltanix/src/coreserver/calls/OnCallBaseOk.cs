using Zaltanix.Messaging;

namespace zaltanix.coreserver.calls
{
    /// <summary>
    /// Notified on the global bus after a call succeeded.
    /// </summary>
    public class OnCallBaseOk : IMessageBusEvent
    {
        public readonly CallBase Call;

        public OnCallBaseOk(CallBase call)
        {
            Call = call;
        }
    }
}
