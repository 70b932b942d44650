using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.chests
{
    /// <summary>
    /// Starts opening a chest.
    /// </summary>
    public class CallStartOpen : CallSessionBinded
    {
        [JsonIgnore] public string Id { set => AddParameter("id", value); }
        [JsonIgnore] public int Time { set => AddParameter("time", value); }

        /// <summary>The reply's data: the chest, opening, with its start and finish times.</summary>
        [Inject(Id = "localplayer")] public zaltanix.corebase.IGameDynamicModel data;

        [Inject]
        public void OnInject()
        {
            command = "/Chests/StartOpen";
        }
    }
}
