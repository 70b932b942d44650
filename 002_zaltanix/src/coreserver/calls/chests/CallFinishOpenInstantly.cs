using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.chests
{
    /// <summary>
    /// Finishes opening a chest for premium.
    /// </summary>
    public class CallFinishOpenInstantly : CallSessionBinded
    {
        [JsonIgnore] public string Id { set => AddParameter("id", value); }
        [JsonIgnore] public int Time { set => AddParameter("time", value); }

        public GachaPrizesModel[] prizes;
        /// <summary>The reply's player: the resources with the price paid and the prizes.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;

        [Inject]
        public void OnInject()
        {
            command = "/Chests/FinishOpenInstantly";
        }
    }
}
