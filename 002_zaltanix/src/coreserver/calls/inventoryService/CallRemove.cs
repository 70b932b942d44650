/*
 * Requests /Inventory/Remove for a quantity of one item in one source inventory. Each setter
 * passes its value to AddParameter, and OnInject, run by Zenject on injection, sets the command.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>
    /// Removes a quantity of an item.
    /// </summary>
    public class CallRemove : CallSessionBinded
    {
        [JsonIgnore] public int Time { set => AddParameter("time", value); }
        [JsonIgnore] public string SourceInventoryId { set => AddParameter("sourceInventoryId", value); }
        [JsonIgnore] public string ItemId { set => AddParameter("itemId", value); }
        [JsonIgnore] public int Quantity { set => AddParameter("quantity", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Inventory/Remove";
        }
    }
}
