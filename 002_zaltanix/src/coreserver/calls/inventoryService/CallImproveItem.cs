/*
 * Requests /Inventory/ImproveItem for one dynamic item. Both setters pass their value to
 * AddParameter, and OnInject, run by Zenject on injection, sets the command path.
 */
using Newtonsoft.Json;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.coreserver.calls.inventoryService
{
    /// <summary>
    /// Improves an item.
    /// </summary>
    public class CallImproveItem : CallSessionBinded
    {
        [JsonIgnore] public int Time { set => AddParameter("time", value); }
        [JsonIgnore] public string DynamicItemId { set => AddParameter("dynamicItemId", value); }

        [Inject]
        public void OnInject()
        {
            command = "/Inventory/ImproveItem";
        }
    }
}
