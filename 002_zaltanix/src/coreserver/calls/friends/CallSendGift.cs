using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.friends
{
    /// <summary>
    /// Sends a gift to a friend.
    /// </summary>
    public class CallSendGift : CallSessionBinded
    {
        [JsonIgnore] public string FullNick { set => AddParameter("fullNick", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Friends/SendGift";
        }
    }
}
