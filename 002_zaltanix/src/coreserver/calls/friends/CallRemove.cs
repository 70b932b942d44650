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

        [Inject]
        public void OnInject()
        {
            command = "/Friends/Remove";
        }
    }
}
