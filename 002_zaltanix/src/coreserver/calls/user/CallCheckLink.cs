using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Checks whether a social network id is linked to a user.
    /// </summary>
    public class CallCheckLink : CallSessionBinded
    {
        [JsonIgnore] public string id { set => AddParameter("id", value); }

        [Inject]
        public void OnInject()
        {
            command = "/User/CheckLink";
        }
    }
}
