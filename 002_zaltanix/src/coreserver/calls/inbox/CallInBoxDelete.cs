using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inbox
{
    /// <summary>
    /// Deletes an inbox message.
    /// </summary>
    public class CallInBoxDelete : CallSessionBinded
    {
        [JsonIgnore] public string MessageId { set => AddParameter("messageId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/InBox/Delete";
        }
    }
}
