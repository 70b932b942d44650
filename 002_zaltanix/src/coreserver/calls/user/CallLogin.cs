using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// Opens a session for a known user id; the reply holds the session and the server time, the player's
    /// data (the dynamic model) and the name and MD5 of the static data bundle to use; its "player"
    /// fills the local user model (its resources), as the other calls' replies do.
    /// </summary>
    public class CallLogin : CallBase
    {
        [JsonIgnore] public string idUser { set => AddParameter("id_user", value); }
        [JsonIgnore] public string country { set => AddParameter("country", value); }

        public string id_user;
        public string session;
        public int time;
        public JObject data;
        public string gamedata;
        public string gamedata_crc;
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;

        [Inject]
        public void OnInject()
        {
            command = "/User/Login";
        }
    }
}
