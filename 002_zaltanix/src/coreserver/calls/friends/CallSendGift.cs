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

        /// <summary>
        /// The reply's dynamicData fills the local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/Friends/SendGift";
        }
    }
}
