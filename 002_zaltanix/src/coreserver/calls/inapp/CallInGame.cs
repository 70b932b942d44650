using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Buys an in-game offer.
    /// </summary>
    public class CallInGame : CallSessionBinded
    {
        [JsonIgnore] public string inGame { set => AddParameter("inGame", value); }

        /// <summary>The reply's player: the resources after the exchange.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.user.UserModel player;

        [Inject]
        public void OnInject()
        {
            command = "/InApp/InGame";
        }
    }
}
