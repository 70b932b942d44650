// Stands in for the game server's inventory commands: crafts, moves, swaps, removals and improvements
// applied to the player's data kept in memory (what the next login carries); a request naming an
// inventory, slot or item the player hasn't, or more than a stack holds, is refused.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServer
    {
        // The client's ErrorCodes values the server sends.
        private const int InventoryInvalidInstanceId = 4200, InventoryInvalidSlot = 4201, ItemsInvalidInstanceId = 4101, ItemsNoQuantity = 4103, ItemsCraftingInsufficientItems = 4105;

        private void AddInventoryHandlers()
        {
            _handlers["Inventory/CraftItem"] = CraftItem;
            _handlers["Inventory/Move"] = r => MoveItem(r, (string)r.Data["sourceInventoryId"], (string)r.Data["targetInventoryId"]);
            _handlers["Inventory/Swap"] = r => MoveItem(r, (string)r.Data["sourceInventoryId"], (string)r.Data["sourceInventoryId"]);
            _handlers["Inventory/Remove"] = RemoveItem;
            _handlers["Inventory/ImproveItem"] = ImproveItem;
        }

        private static JArray Slots(Request r, string inventoryId)
        {
            return r.User.Data["inventories"]?[inventoryId ?? ""]?["slots"] as JArray;
        }

        private static JObject SlotAt(JArray slots, int position)
        {
            return slots.OfType<JObject>().FirstOrDefault(s => (int)s["position"] == position);
        }

        /// <summary>
        /// The recipe's materials (the data bundle's item) are taken from the target inventory and
        /// the new item takes its lowest free slot, or joins the stack of a stackable template, as
        /// the client places it. The crafting price is the client's to check.
        /// </summary>
        private JObject CraftItem(Request r)
        {
            JArray slots = Slots(r, (string)r.Data["targetInventory"]);
            var template = BundleSection("items")?[(string)r.Data["staticItemId"] ?? ""] as JObject;
            var items = (JObject)r.User.Data["items"];
            string itemId = (string)r.Data["dynamicItemId"] ?? "";
            if (slots == null) return Error(InventoryInvalidInstanceId);
            if (template == null || items[itemId] != null) return Error(ItemsInvalidInstanceId);
            JObject Stack(string templateId) => slots.OfType<JObject>().Select(s => items[(string)s["itemId"] ?? ""] as JObject)
                .FirstOrDefault(i => i != null && (string)i["templateId"] == templateId);
            var materials = template["crafting_materials"].Select(m => (string)m).Zip(template["crafting_amount"].Select(a => (int)a)).Where(m => m.Second > 0).ToList();
            if (materials.Any(m => ((int?)Stack(m.First)?["quantity"] ?? 0) < m.Second)) return Error(ItemsCraftingInsufficientItems);
            foreach (var (material, amount) in materials)
            {
                JObject stack = Stack(material);
                stack["quantity"] = (int)stack["quantity"] - amount;
                if ((int)stack["quantity"] == 0) { slots.OfType<JObject>().First(s => (string)s["itemId"] == (string)stack["id"]).Remove(); items.Remove((string)stack["id"]); }
            }
            items[itemId] = new JObject { ["id"] = itemId, ["templateId"] = template["id"], ["quantity"] = 1, ["stats_modified"] = new JArray(), ["stats_modified_values"] = new JArray() };
            JObject joined = (bool?)template["is_stackable"] == true ? Stack((string)template["id"]) : null;
            if (joined != null) joined["quantity"] = (int)joined["quantity"] + 1;
            else slots.Add(new JObject { ["position"] = Enumerable.Range(0, slots.Count + 1).First(p => SlotAt(slots, p) == null), ["itemId"] = itemId });
            return Ok(r);
        }

        /// <summary>The source slot's item goes to the target slot; the target's item, if any, comes back.</summary>
        private JObject MoveItem(Request r, string sourceId, string targetId)
        {
            JArray source = Slots(r, sourceId), target = Slots(r, targetId);
            if (source == null || target == null) return Error(InventoryInvalidInstanceId);
            int sourcePosition = (int)r.Data["sourceSlotId"], targetPosition = (int)r.Data["targetSlotId"];
            JObject moved = SlotAt(source, sourcePosition);
            if (moved == null) return Error(InventoryInvalidSlot);
            JObject back = SlotAt(target, targetPosition);
            moved["position"] = targetPosition;
            if (!ReferenceEquals(source, target)) { moved.Remove(); target.Add(moved); }
            if (back != null)
            {
                back["position"] = sourcePosition;
                if (!ReferenceEquals(source, target)) { back.Remove(); source.Add(back); }
            }
            return Ok(r);
        }

        private JObject RemoveItem(Request r)
        {
            JArray slots = Slots(r, (string)r.Data["sourceInventoryId"]);
            if (slots == null) return Error(InventoryInvalidInstanceId);
            string itemId = (string)r.Data["itemId"];
            JObject slot = slots.OfType<JObject>().FirstOrDefault(s => (string)s["itemId"] == itemId);
            var item = r.User.Data["items"]?[itemId ?? ""] as JObject;
            if (slot == null || item == null) return Error(ItemsInvalidInstanceId);
            int quantity = (int)r.Data["quantity"], held = (int)item["quantity"];
            if (quantity > held) return Error(ItemsNoQuantity);
            item["quantity"] = held - quantity;
            if (held == quantity) { slot.Remove(); ((JObject)r.User.Data["items"]).Remove(itemId); }
            return Ok(r);
        }

        private JObject ImproveItem(Request r)
        {
            var item = r.User.Data["items"]?[(string)r.Data["dynamicItemId"] ?? ""] as JObject;
            if (item == null) return Error(ItemsInvalidInstanceId);
            item["level"] = ((int?)item["level"] ?? 0) + 1;
            return Ok(r);
        }
    }
}
