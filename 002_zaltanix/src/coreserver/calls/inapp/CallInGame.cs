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

        [Inject]
        public void OnInject()
        {
            command = "/InApp/InGame";
        }
    }
}
