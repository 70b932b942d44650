using Newtonsoft.Json;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Opens a session for a known user id.
    /// </summary>
    public class CallLogin : CallUserSession
    {
        [JsonIgnore] public string idUser { set => AddParameter("id_user", value); }

        [Inject]
        public void OnInject()
        {
            command = "/User/Login";
        }
    }
}
