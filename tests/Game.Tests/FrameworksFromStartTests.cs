/*
 * Boots the game to the market on its shipped data and drives the older frameworks through their
 * systems, clicks and the local server. It covers building in the city menu, opening chests for
 * gems, crafting and moving items, stats from equipment, and loading an asset. BootToMarket is the
 * shared start. BuyGems buys the shop's gem pack by clicking, with a preset paid receipt.
 * AssertChestOpensAtOnce opens chest1 through the call it is given and checks the prizes, the gems
 * on client and server, and that the chest is gone. One test speeds up frames with
 * EngineLoop.frameStep and raises the inactivity limit to wait a long host time.
 */
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.RPG.Stats;
using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.game.ui;

namespace Game.Tests
{
    /// <summary>
    /// The 002 frameworks from the start, on the shipped data and the player the server made:
    /// buildings, chests, items, characters and assets.
    /// </summary>
    public class FrameworksFromStartTests
    {
        private static GameHost BootToMarket()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            return host;
        }

        [Fact]
        public void CityMenuBuildsFromTheDataFinishesInstantlyForTheTimeLeftAndCollectsGold()
        {
            using GameHost host = BootToMarket();
            var user = host.Container.Resolve<UserController>();
            var system = host.Container.Resolve<BuildingSystem>();
            // 200 gold and 10 gems; after the two Create clicks the gold is down to 0.
            user.AddResourceAmount("gold", 200);
            user.AddResourceAmount("gems", 10);
            Assert.True(host.Click("CityButton"));
            Assert.True(host.Click("CreateButton"));
            Assert.True(host.Click("CreateButton"));
            Assert.Equal("SUCCESS", host.Find<CityBuildingMenu>().resultLabel.text);
            Assert.Equal(0, user.GetResourceAmount("gold"));

            // The second one is finished for the gems its time left is worth (0.1 a second).
            host.Wait(30f);
            Assert.True(host.Click("Cell 1"));
            // After 30 s the second building has between 1 and 59 s left.
            int left = system.CalculateBuildRemainingTime(system.buildings[1].Id, 0);
            Assert.InRange(left, 1, 59);
            Assert.True(host.Click("FinishBuildInstantlyButton"));
            // The price rounds up: for example, 45 s left costs ceil(4.5) = 5 gems and leaves 5.
            Assert.Equal(10 - (int)System.Math.Ceiling(left * 0.1), user.GetResourceAmount("gems"));
            Assert.False(system.buildings[1].IsBuilding);

            // The first one finishes by itself, produces, and its gold reaches the player.
            host.Wait(45f);
            Assert.False(system.buildings[0].IsBuilding);
            Assert.True(host.Click("Cell 0"));
            Assert.True(host.Click("CollectResourcesButton"));
            int gold = user.GetResourceAmount("gold");
            Assert.True(gold > 0, "no gold was collected");
            // The label starts with the collected gold total followed by a comma.
            Assert.StartsWith("SUCCESS, resources collected: " + gold + ",", host.Find<CityBuildingMenu>().resultLabel.text);
        }

        [Fact]
        public void TheBootsChestCostsGemsForItsTimeToOpen()
        {
            using GameHost host = BootToMarket();
            var system = host.Container.Resolve<ChestSystem>();
            ChestModel chest = host.Container.Resolve<IWarehouse<ChestModel>>().Find("chest1");
            // Before opening starts, the price is 360 gems, an hour at 0.1 gem a second.
            Assert.Equal(360, system.GetOpenInstantlyPriceQuantity(chest, out _));
            int error = 0;
            system.OpenInstantly("chest1", "chest1", null, e => error = e);
            Assert.Equal(zaltanix.ErrorCodes.ChestsNotEnoughResources, error);

            // Opening, it is refused for want of gems; bought, three quarters of its hour later, it is finished at once for the gems its time left is worth.
            bool started = false;
            // The success callback only sets a flag, and the wait gives the call up to 5 s to
            // answer.
            system.StartOpen("chest1", () => started = true, e => error = e);
            Assert.True(host.WaitUntil(() => started, 5f));
            error = 0;
            system.FinishOpenInstantly("chest1", "chest1", null, e => error = e);
            Assert.Equal(zaltanix.ErrorCodes.ChestsNotEnoughResources, error);
            // One pack brings the player to 100 gems.
            BuyGems(host, 1);
            host.KernelSettings.maxInactivityDuration = 7200;   // the player waits for the chest without a touch
            // With one-second frames, 2750 host seconds pass in few frames. The finally restores
            // the 60-per-second step even if the wait throws.
            EngineLoop.frameStep = 1f;
            try { host.Wait(2750f); }
            finally { EngineLoop.frameStep = 1f / 60f; }
            int price = system.GetOpenInstantlyPriceQuantity(chest.data, out _);
            // 3600 − 2750 = 850 s remain, which at 0.1 a second is about 85 gems; the 80..90 range
            // leaves slack for time already spent.
            Assert.InRange(price, 80, 90);
            // The player is left with the 100 bought gems minus that price.
            AssertChestOpensAtOnce(host, (opened, failed) => system.FinishOpenInstantly("chest1", "chest1", opened, failed), 100 - price);
        }

        [Fact]
        public void AShutChestOpensAtOnceForTheGemsThePlayerBought()
        {
            using GameHost host = BootToMarket();
            BuyGems(host, 4);
            var system = host.Container.Resolve<ChestSystem>();
            // Four packs give 400 gems, and the shut chest's 360 leaves 40.
            AssertChestOpensAtOnce(host, (opened, failed) => system.OpenInstantly("chest1", "chest1", opened, failed), 400 - 360);
        }

        /// <summary>chest1 opened at once by <paramref name="open"/>: its prizes come, the player holds <paramref name="gemsLeft"/>
        /// gems and the prizes' gems, alike on the server, and the chest is gone.</summary>
        private static void AssertChestOpensAtOnce(GameHost host, System.Action<ChestSystem.OnChestSuccess, ChestSystem.OnChestError> open, int gemsLeft)
        {
            zaltanix.coreserver.calls.gachas.GachaPrizesModel[] prizes = null;
            int error = 0;
            open(p => prizes = p, e => error = e);
            // The error code is put into the failure message.
            Assert.True(host.WaitUntil(() => prizes != null, 5f), "the chest never opened: " + error);
            var user = host.Container.Resolve<UserController>();
            // Gems won among the prizes are added to the expected count.
            int won = System.Linq.Enumerable.Sum(prizes, p => p.json == "gems" ? p.value : 0);
            Assert.Equal(gemsLeft + won, user.GetResourceAmount("gems"));
            // The client and the local server must agree on the gem count.
            Assert.Equal(user.GetResourceAmount("gems"), ServerPart.LocalServer.UserResource(user.GetIdUser(), "gems"));
            Assert.Null(host.Container.Resolve<IWarehouse<ChestModel>>().Find("chest1"));
        }

        /// <summary>The shop's gem pack bought <paramref name="packs"/> times, paid (a test's own call), with no buildings action after.</summary>
        private static void BuyGems(GameHost host, int packs)
        {
            var user = host.Container.Resolve<UserController>();
            for (int i = 1; i <= packs; i++)
            {
                // Each pack is bought with a receipt string of its own.
                UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-chest-" + i;
                Assert.True(host.Click("ShopInAppBuy"));
                // The wait is for the running total of 100 gems per pack, so each purchase must
                // land before the next click.
                Assert.True(host.WaitUntil(() => user.GetResourceAmount("gems") == 100 * i, 5f), "the paid in-app's gems never came");
            }
        }

        [Fact]
        public void ACraftedItemTakesAFreeSlotAndMovesIntoTheEquipmentInSync()
        {
            using GameHost host = BootToMarket();
            var system = host.Container.Resolve<ItemSystem>();
            var inventories = host.Container.Resolve<IWarehouse<Inventory>>();
            Inventory bag = inventories.Find("bag1");
            bool restarted = false;
            var replied = new System.Collections.Generic.List<string>();
            var bus = host.Container.Resolve<Zaltanix.Kernel.GlobalMessageBus>();
            bus.Subscribe<SyncErrorEvent>(e => restarted = true);
            // A SyncErrorEvent flags a desync, and each successful call's command is recorded so
            // the test can wait for the server's replies.
            bus.Subscribe<Zaltanix.Server.Engine.Events.CallSuccessEvent>(e => replied.Add(((Zaltanix.Server.Engine.Events.CallSuccessEvent)e).Call.command));
            host.Container.Resolve<UserController>().AddResourceAmount("gold", 10);

            // The craft puts a new item with a new id into slot 2 of bag1, while amulet1 keeps a
            // quantity of 1.
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.doCraftItem(null, "amulet", bag));
            string crafted = bag.Data.GetSlotByPosition(2).itemId;
            Assert.NotNull(crafted);
            Assert.NotEqual("amulet1", crafted);
            Assert.Equal(1, bag.GetItemById("amulet1").Quantity);
            // Each step waits for its own server reply before the next step is made.
            Assert.True(host.WaitUntil(() => replied.Contains("/Inventory/CraftItem"), 10f));

            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.Swap("bag1", 2, 3));
            Assert.True(host.WaitUntil(() => replied.Contains("/Inventory/Swap"), 10f));
            // After the swap, the crafted item is in slot 3 of the bag and moves to slot 1 of
            // equipment1.
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.MoveOrSwap("bag1", 3, "equipment1", 1));
            Assert.True(host.WaitUntil(() => replied.Contains("/Inventory/Move"), 10f));
            Assert.Equal(crafted, inventories.Find("equipment1").Data.GetSlotByPosition(1).itemId);
            Assert.False(restarted, "the craft, swap or move went out of sync");
        }

        [Fact]
        public void MovingAnItemBetweenTheBaseAndTheEquipmentChangesTheOwnersStats()
        {
            using GameHost host = BootToMarket();
            var system = host.Container.Resolve<ItemSystem>();
            var characters = host.Container.Resolve<IWarehouse<Character>>();
            string hero = "MAIN_PLAYER-" + host.Container.Resolve<zaltanix.corebase.user.UserController>().GetIdUser();
            Assert.Equal(110, characters.Find(hero).GetStatValue(StatType.MAX_HP));

            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.MoveOrSwap("base1", 0, "equipment1", 0));
            // Moving base1's slot 0 item into the equipment raises MAX_HP from 110 to 120, and
            // moving it back to base1's slot 1 returns it to 110.
            Assert.Equal(120, characters.Find(hero).GetStatValue(StatType.MAX_HP));
            Assert.Equal(zaltanix.ErrorCodes.ItemsNone, system.MoveOrSwap("equipment1", 0, "base1", 1));
            Assert.Equal(110, characters.Find(hero).GetStatValue(StatType.MAX_HP));
        }

        [Fact]
        public void TheGamesOwnBundleServesTheMarketSignThroughTheAssetManager()
        {
            using GameHost host = BootToMarket();
            GameObject sign = host.Container.Resolve<AssetManager>().ProvideResourceByName<GameObject>("MarketSign");
            Assert.NotNull(sign);
            // The asset comes back named in lower case, "marketsign".
            Assert.Equal("marketsign", sign.name);
        }
    }
}
