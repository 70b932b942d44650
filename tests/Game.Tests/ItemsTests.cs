/*
 * Each test boots a GameHost and waits until the inventory warehouse holds "bag1", then calls
 * ItemSystem and UserController and checks both the local effects (slots, item quantities,
 * resources) and the command the local server received. The shown tests assume the booted data:
 * amulet1 at position 0 of bag1, wood1 with quantity 3, and 0 gold and gems. Server calls run
 * asynchronously, so each one is awaited with WaitUntil. Every test disposes its host through
 * using.
 */
using Player;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using zaltanix.corebase.user;

namespace Game.Tests
{
    /// <summary>
    /// Items and inventory: ItemSystem over the warehouses the boot filled, telling the
    /// server stand-in; the user controller's premium conversion.
    /// </summary>
    public class ItemsTests
    {
        /// <summary>
        /// The warehouses fill from the login reply, so the helper polls for "bag1" before
        /// returning it. The caller owns the host and must dispose it.
        /// </summary>
        private static GameHost Boot(out Inventory bag)
        {
            GameHost host = GameHost.Start();
            var inventories = host.Container.Resolve<IWarehouse<Inventory>>();
            Assert.True(host.WaitUntil(() => inventories.Find("bag1") != null, 30f), "the warehouses were never filled");
            bag = inventories.Find("bag1");
            return host;
        }

        [Fact]
        public void TheLoginFillsThePlayersResources()
        {
            using GameHost host = Boot(out _);
            var user = host.Container.Resolve<UserController>();
            // The login reply's user model holds every resource of the data bundle (none yet).
            Assert.Equal(new[] { "gems", "gold", "time" }, new System.Collections.Generic.SortedSet<string>(host.Container.ResolveId<UserModel>("localplayer").resources.Keys));
            // AddResourceAmount returns the new total: 0 + 30 = 30.
            Assert.Equal(30, user.AddResourceAmount("gold", 30));
            Assert.Equal(30, user.GetResourceAmount("gold"));
        }

        [Fact]
        public void SwapIntoAnEmptySlotMovesTheItem()
        {
            using GameHost host = Boot(out Inventory bag);
            var system = host.Container.Resolve<ItemSystem>();

            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.Swap("bag1", 0, 2));
            Assert.Equal("amulet1", bag.Data.GetSlotByPosition(2).itemId);
            // The emptied position holds the shared Slot.NullSlot, which is compared by reference.
            Assert.Same(Slot.NullSlot, bag.Data.GetSlotByPosition(0));
            // The swap is applied locally first, and its server call follows later.
            Assert.True(host.WaitUntil(() => ServerPart.LocalServer.Received.Contains("Inventory/Swap"), 10f));
        }

        [Fact]
        public void CraftSpendsItsPriceOnlyWhenTheMaterialsSuffice()
        {
            using GameHost host = Boot(out Inventory bag);
            var system = host.Container.Resolve<ItemSystem>();
            var user = host.Container.Resolve<UserController>();
            user.AddResourceAmount("gold", 30);

            // The amulet costs 10 gold (30 → 20) and 2 wood (3 → 1).
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.doCraftItem(null, "amulet", bag));
            Assert.Equal(20, user.GetResourceAmount("gold"));
            Assert.Equal(1, host.Container.Resolve<IWarehouse<Item>>().Find("wood1").Quantity);
            Assert.True(host.WaitUntil(() => ServerPart.LocalServer.Received.Contains("Inventory/CraftItem"), 10f));

            // One wood is left where two are needed: refused, and the gold stays.
            Assert.Equal(zaltanix.ErrorCodes.ItemsCraftingInsufficientItems, system.doCraftItem(null, "amulet", bag));
            // CraftItem gives the same refusal as doCraftItem.
            Assert.Equal(zaltanix.ErrorCodes.ItemsCraftingInsufficientItems, system.CraftItem("amulet", bag));
            Assert.Equal(20, user.GetResourceAmount("gold"));
        }

        [Fact]
        public void CraftIntoAFullBagIsRefusedAndSpendsNothing()
        {
            using GameHost host = Boot(out Inventory bag);
            var system = host.Container.Resolve<ItemSystem>();
            var user = host.Container.Resolve<UserController>();
            user.AddResourceAmount("gold", 30);
            // The two added amulets take the bag's free slots, leaving the crafted amulet no
            // place.
            Assert.True(bag.AddItem(system.FinItemValidInstance(null, "amulet", null)));
            Assert.True(bag.AddItem(system.FinItemValidInstance(null, "amulet", null)));

            // The refusal comes before any spending: gold stays at 30 and wood at 3.
            Assert.Equal(zaltanix.ErrorCodes.InventoryInvalidSlot, system.CraftItem("amulet", bag));
            Assert.Equal(30, user.GetResourceAmount("gold"));
            Assert.Equal(3, host.Container.Resolve<IWarehouse<Item>>().Find("wood1").Quantity);
        }

        [Fact]
        public void PremiumBalanceEqualToThePriceConverts()
        {
            using GameHost host = Boot(out _);
            var user = host.Container.Resolve<UserController>();
            // The city menu loads the static resources into the buildings rules.
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            Assert.True(host.Click("CityButton"));
            // This is the gem price for 500 gold, read from the buildings rules that the city menu
            // loaded.
            int price = host.Container.Resolve<zaltanix.buildings.BuildingSystem>().GetPremiumForResource("gold", 500);
            Assert.True(price > 0);
            // Sets gems to exactly the price: with 0 gems and a price of 40, 40 is added.
            user.AddResourceAmount("gems", price - user.GetResourceAmount("gems"));

            // The conversion uses up the whole balance: 40 − 40 = 0 gems, and 0 + 500 gold.
            Assert.True(user.ConvertResourcesFromPremium("gems", "gold", 500));
            Assert.Equal(0, user.GetResourceAmount("gems"));
            Assert.Equal(500, user.GetResourceAmount("gold"));
        }

        [Fact]
        public void MoveRemoveAndImproveReachTheServer()
        {
            using GameHost host = Boot(out Inventory bag);
            var system = host.Container.Resolve<ItemSystem>();
            var inventories = host.Container.Resolve<IWarehouse<Inventory>>();
            var items = host.Container.Resolve<IWarehouse<Item>>();
            bool restarted = false;
            var replied = new System.Collections.Generic.List<string>();
            var bus = host.Container.Resolve<Zaltanix.Kernel.GlobalMessageBus>();
            // Any SyncErrorEvent raises the flag that is checked at the end.
            bus.Subscribe<zaltanix.corebase.SyncErrorEvent>(e => restarted = true);
            // Records the command of each successful call. These commands carry a leading slash,
            // unlike the entries in LocalServer.Received.
            bus.Subscribe<Zaltanix.Server.Engine.Events.CallSuccessEvent>(e => replied.Add(((Zaltanix.Server.Engine.Events.CallSuccessEvent)e).Call.command));

            // The amulet goes from the bag into the equipment, a wood is thrown away and the amulet
            // is improved with two more.
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.MoveOrSwap("bag1", 0, "equipment1", 0));
            Assert.Equal("amulet1", inventories.Find("equipment1").Data.GetSlotByPosition(0).itemId);
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.Remove("bag1", 1, 1));
            // Each reply is checked against the data as it then stands: the removal's first.
            Assert.True(host.WaitUntil(() => replied.Contains("/Inventory/Remove"), 10f));
            // Improving consumes the two wood left after one of the three was removed (3 − 1 − 2 =
            // 0).
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.ImproveItem("amulet1", bag));
            Assert.Equal(0, items.Find("wood1").Quantity);
            Assert.True(host.WaitUntil(() => replied.Contains("/Inventory/ImproveItem"), 10f));
            Assert.False(restarted, "the server refused or the data went out of sync");
        }

        [Fact]
        public void MoveRemoveAndImproveRefuseWhatTheInventoriesDontHold()
        {
            using GameHost host = Boot(out _);
            var system = host.Container.Resolve<ItemSystem>();
            // Position 3 of bag1 is empty.
            Assert.Equal(zaltanix.ErrorCodes.InventoryInvalidSlot, system.Move("bag1", 3, "equipment1", 0));
            // An unknown inventory id is refused.
            Assert.Equal(zaltanix.ErrorCodes.InventoryInvalidInstanceId, system.Move("bag1", 0, "nowhere", 0));
            // Only 3 wood are held, so removing 4 is refused.
            Assert.Equal(zaltanix.ErrorCodes.ItemsNoQuantity, system.Remove("bag1", 1, 4));
            // Wood has no recipe: it can't be improved.
            Assert.Equal(zaltanix.ErrorCodes.ItemsInvalidOperation, system.ImproveItem("wood1", null));
        }
    }
}
