/*
 * Requests /Inventory/Move with a source and a target inventory and a slot in each, so an item can
 * go from one inventory to another. The setters pass values to AddParameter, and OnInject sets the
 * command once Zenject injects.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>
    /// Moves an item between inventory slots.
    /// </summary>
    public class CallMove : CallSessionBinded
    {
        [JsonIgnore] public int Time { set => AddParameter("time", value); }
        [JsonIgnore] public string SourceInventoryId { set => AddParameter("sourceInventoryId", value); }
        [JsonIgnore] public string SoruceSlotID { set => AddParameter("sourceSlotId", value); }
        [JsonIgnore] public string TargetInventoryId { set => AddParameter("targetInventoryId", value); }
        [JsonIgnore] public string TargetSlotID { set => AddParameter("targetSlotId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Inventory/Move";
        }
    }
}
