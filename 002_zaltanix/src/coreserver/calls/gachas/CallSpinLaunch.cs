using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>
    /// Runs a gacha spin; the reply holds the prizes.
    /// </summary>
    public class CallSpinLaunch : CallSessionBinded
    {
        [JsonIgnore] public string spin { set => AddParameter("spin", value); }

        public GachaPrizesModel[] prizes;
        /// <summary>The reply's player: the resources after the cost and the prizes.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;

        [Inject]
        public void OnInject()
        {
            command = "/Gacha/Spin";
        }
    }
}
