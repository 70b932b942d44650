/*
 * Session-bound call for the main building; it sends only a time, with no building id or static
 * id.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>
    /// Creates the main building.
    /// </summary>
    public class CallCreateMainBuilding : CallSessionBinded
    {
        [JsonIgnore] public int Time { set => AddParameter("time", value); }

        [Inject]
        public void OnInject()
        {
            // Set on injection; a call built without injection reaches the engine with no command.
            command = "/Buildings/CreateMainBuilding";
        }
    }
}
