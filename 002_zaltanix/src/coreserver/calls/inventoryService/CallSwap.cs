/*
 * Requests /Inventory/Swap between two slots of a single inventory; unlike CallMove, it takes no
 * target inventory. The setters pass values to AddParameter, and OnInject, run by Zenject on
 * injection, sets the command.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>
    /// Swaps two slots of an inventory.
    /// </summary>
    public class CallSwap : CallSessionBinded
    {
        [JsonIgnore] public int Time { set => AddParameter("time", value); }
        [JsonIgnore] public string SourceInventoryId { set => AddParameter("sourceInventoryId", value); }
        [JsonIgnore] public string SoruceSlotID { set => AddParameter("sourceSlotId", value); }
        [JsonIgnore] public string TargetSlotID { set => AddParameter("targetSlotId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Inventory/Swap";
        }
    }
}
