using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.chests
{
    /// <summary>
    /// Opens a chest at once for premium.
    /// </summary>
    public class CallOpenInstantly : CallSessionBinded
    {
        [JsonIgnore] public string Id { set => AddParameter("id", value); }
        [JsonIgnore] public int Time { set => AddParameter("time", value); }

        public GachaPrizesModel[] prizes;
        /// <summary>The reply's player: the resources with the price paid and the prizes.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;

        [Inject]
        public void OnInject()
        {
            command = "/Chests/OpenInstantly";
        }
    }
}
