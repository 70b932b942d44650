/*
 * Requests /User/UpdateLink with a social network id, the user id and the network name. The
 * setters pass values to AddParameter, and OnInject, run on Zenject injection, sets the command.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Links a social network id to the user.
    /// </summary>
    public class CallUpdateLink : CallSessionBinded
    {
        [JsonIgnore] public string id { set => AddParameter("id", value); }
        [JsonIgnore] public string idUser { set => AddParameter("id_user", value); }
        [JsonIgnore] public string socialNetwork { set => AddParameter("social_network", value); }

        [Inject]
        public void OnInject()
        {
            command = "/User/UpdateLink";
        }
    }
}
