/*
 * Requests /Inventory/CraftItem with a static item, a dynamic item, a target inventory and a
 * quantity. Each write-only property hands its value to AddParameter under the lower-camel key
 * shown. OnInject, which Zenject runs on injection, sets the command.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>
    /// Crafts an item into an inventory.
    /// </summary>
    public class CallCraftItem : CallSessionBinded
    {
        [JsonIgnore] public int Time { set => AddParameter("time", value); }
        [JsonIgnore] public string StaticItemId { set => AddParameter("staticItemId", value); }
        [JsonIgnore] public string DynamicItemId { set => AddParameter("dynamicItemId", value); }
        [JsonIgnore] public string TargetInventory { set => AddParameter("targetInventory", value); }
        [JsonIgnore] public int Quantity { set => AddParameter("quantity", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Inventory/CraftItem";
        }
    }
}
