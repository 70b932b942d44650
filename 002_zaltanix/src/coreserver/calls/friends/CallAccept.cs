using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.friends
{
    /// <summary>
    /// Accepts a friend request.
    /// </summary>
    public class CallAccept : CallSessionBinded
    {
        [JsonIgnore] public string FullNick { set => AddParameter("fullNick", value); }
        [JsonIgnore] public string MessageId { set => AddParameter("messageId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Friends/Accept";
        }
    }
}
