using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Creates a user; the reply holds its id, a session and the server time.
    /// </summary>
    public class CallRegister : CallBase
    {
        [JsonIgnore] public string country { set => AddParameter("country", value); }

        public string id_user;
        public string session;
        public int time;

        [Inject]
        public void OnInject()
        {
            command = "/User/Register";
        }
    }
}
