using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Opens a session for a known user id; the reply holds the session and the server time.
    /// </summary>
    public class CallLogin : CallBase
    {
        [JsonIgnore] public string idUser { set => AddParameter("id_user", value); }
        [JsonIgnore] public string country { set => AddParameter("country", value); }

        public string id_user;
        public string session;
        public int time;

        [Inject]
        public void OnInject()
        {
            command = "/User/Login";
        }
    }
}
