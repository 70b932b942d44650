using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.friends
{
    /// <summary>
    /// Declines a friend request.
    /// </summary>
    public class CallCancel : CallSessionBinded
    {
        [JsonIgnore] public string FullNick { set => AddParameter("fullNick", value); }
        [JsonIgnore] public string MessageId { set => AddParameter("messageId", value); }

        /// <summary>
        /// The reply's dynamicData fills the local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/Friends/Cancel";
        }
    }
}
