/*
 * Session-bound call that collects what the building with the given id produced.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>
    /// Collects produced resources.
    /// </summary>
    public class CallCollect : CallSessionBinded
    {
        [JsonIgnore] public string Id { set => AddParameter("id", value); }
        [JsonIgnore] public int Time { set => AddParameter("time", value); }

        [Inject]
        public void OnInject()
        {
            // Set by the inject method, so the call has to be created through CallFactory or
            // another injecting path to get its command.
            command = "/Buildings/Collect";
        }
    }
}
