using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zenject;

namespace zaltanix.coreserver.calls.user
{
    /// <summary>
    /// A call that opens a session (register or login); the reply holds the user id, the session and
    /// the server time, the player's data (the dynamic model) and the name and MD5 of the static
    /// data bundle to use; its "player" fills the local user model (its resources), as the other
    /// calls' replies do.
    /// </summary>
    public abstract class CallUserSession : CallBase
    {
        [JsonIgnore] public string country { set => AddParameter("country", value); }

        public string id_user;
        public string session;
        public int time;
        public JObject data;
        public string gamedata;
        public string gamedata_crc;
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;
    }
}
