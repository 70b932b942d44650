using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inbox
{
    /// <summary>
    /// Claims the rewards of an inbox message.
    /// </summary>
    public class CallInBoxClaim : CallSessionBinded
    {
        [JsonIgnore] public string MessageId { set => AddParameter("messageId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/InBox/Claim";
        }
    }
}
