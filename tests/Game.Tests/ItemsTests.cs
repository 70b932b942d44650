using Newtonsoft.Json;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.inventoryService;

namespace Game.Tests
{
    /// <summary>
    /// Items and inventory (job 43): ItemSystem swaps an item into an empty slot and tells the
    /// server stand-in.
    /// </summary>
    public class ItemsTests
    {
        private class Warehouse<T> : DataWarehouse<T> { }

        [Fact]
        public void SwapIntoAnEmptySlotMovesTheItem()
        {
            using GameHost host = GameHost.Start();
            var item = new Item(JsonConvert.DeserializeObject<ItemStaticModel>("{\"id\":\"amulet\",\"type\":\"ITEM\",\"categories\":[\"NONE\"]}"),
                new ItemDynamicModel { id = "a1", templateId = "amulet", quantity = 1, stats_modified = new string[0], stats_modified_values = new string[0] });
            var items = new Warehouse<Item>();
            items.Register("a1", item);
            var bag = new Inventory(JsonConvert.DeserializeObject<InventoryStaticModel>("{\"id\":\"bag\",\"size\":[4],\"upgrade_cost\":[0],\"slot_groups\":[\"ALL\"]}"),
                JsonConvert.DeserializeObject<InventoryDynamicModel>("{\"id\":\"inv1\",\"templateId\":\"bag\",\"slots\":[{\"position\":0,\"itemId\":\"a1\"}]}"), items, null);
            var inventories = new Warehouse<Inventory>();
            inventories.Register("inv1", bag);

            var container = new Zenject.DiContainer(host.Container);
            container.Bind<UserController>().FromInstance(new GameObject("User").AddComponent<UserController>());
            container.Bind<IGameStaticModel>().FromInstance(new AssetsTests.StaticModel());
            container.Bind<IWarehouse<Item>>().FromInstance(items);
            container.Bind<IWarehouse<Inventory>>().FromInstance(inventories);
            container.Bind<CallSwap>().AsTransient();
            var system = container.Instantiate<ItemSystem>();

            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.Swap("inv1", 0, 1));
            Assert.Equal("a1", bag.Data.GetSlotByPosition(1).itemId);
            Assert.Same(Slot.NullSlot, bag.Data.GetSlotByPosition(0));
        }
    }
}
