/*
 * Session-bound call that creates a building, sending its id, its static id and a time to
 * /Buildings/Create.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.buildingservice
{
    /// <summary>
    /// Creates a building.
    /// </summary>
    public class CallCreate : CallSessionBinded
    {
        /// <summary>
        /// The id of a client-created building can come from RandomIdGenerator, since the server
        /// does not know the building yet.
        /// </summary>
        [JsonIgnore] public string Id { set => AddParameter("id", value); }
        [JsonIgnore] public string StaticId { set => AddParameter("staticId", value); }
        [JsonIgnore] public int Time { set => AddParameter("time", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Buildings/Create";
        }
    }
}
