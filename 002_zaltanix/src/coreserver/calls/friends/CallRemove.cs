using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.friends
{
    /// <summary>
    /// Removes friends by full nick.
    /// </summary>
    public class CallRemove : CallSessionBinded
    {
        [JsonIgnore] public string[] FriendsNicks { set => AddParameter("friendsNicks", value); }

        /// <summary>
        /// The reply's dynamicData fills the local player's dynamic model.
        /// </summary>
        [Inject(Id = "localplayer")]
        public zaltanix.corebase.IGameDynamicModel dynamicData;

        [Inject]
        public void OnInject()
        {
            command = "/Friends/Remove";
        }
    }
}
