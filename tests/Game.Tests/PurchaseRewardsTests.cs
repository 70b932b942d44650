/*
 * Exercises purchases and rewards end to end against the local server, checking each resource on
 * both sides. Client reads the local player's value and Server reads the same resource for the
 * local user id. GoldFromTheServer is the shared setup: a paid in-app for 100 gems, then the
 * GOLD_1 offer, leaving 90 gems and 1000 gold. Paid store purchases are prepared by setting the
 * fake store's next receipt before the click. Some tests restart the kernel and wait for the
 * market again to see what a new login brings back.
 */
using System.Linq;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Model;
using zaltanix.chests;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.calls.inapp;
using zaltanix.inapp;

namespace Game.Tests
{
    /// <summary>Purchases and rewards change the player on the client and on the server: sales, in-game offers and conversions, in-app research cards, gacha spins, chests.</summary>
    public class PurchaseRewardsTests
    {
        private static GameHost Market()
        {
            GameHost host = GameHost.Start();
            // Entry and the market model are awaited in one 30-second condition.
            Assert.True(host.WaitUntil(() => host.MarketEntered && host.Find<GameplaySystem>().GetMarketModel() != null, 30f), "the boot never reached the market");
            host.Wait(0.1f);
            return host;
        }

        /// <summary>
        /// Client values are ints, while Server values are doubles, which is why the tuples below
        /// compare with 100.0 and similar.
        /// </summary>
        private static int Client(GameHost host, string resource) => host.Container.Resolve<UserModel>("localplayer").resources[resource].Value;

        private static double Server(GameHost host, string resource) => ServerPart.LocalServer.UserResource(host.Container.Resolve<IGameStaticModel>().LocalUserId, resource);

        private static CallInGame BuyInGame(GameHost host, string id)
        {
            CallInGame ended = null;
            // The end callback stores the finished call; the wait fails the test if none arrives
            // within 5 seconds.
            host.Container.Resolve<IInGameSystem>().Purchase(host.Container.Resolve<IGameStaticModel>().GetInGame(id), "SHOP", new OnInGamePurchaseEnds(c => ended = c));
            Assert.True(host.WaitUntil(() => ended != null, 5f));
            return ended;
        }

        /// <summary>The shop's paid in-app (100 gems), then the data's in-game offer: 10 gems for 1000 gold, on the server and the client.</summary>
        public static void GoldFromTheServer(GameHost host)
        {
            // Without a receipt set before the click, the store would decline the purchase.
            UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-gold";
            host.Click("ShopInAppBuy");
            Assert.True(host.WaitUntil(() => Client(host, "gems") >= 100, 5f), "the paid in-app's gems never came");
            host.Wait(2f);   // the gems' flight
            // A result of 1 is the successful end, as PurchasesTests pairs 1 with SUCCESS.
            Assert.Equal(1, BuyInGame(host, "GOLD_1").result);
        }

        [Fact]
        public void ANewPlayerSeesTheSaleAndAPaidSaleGivesItsGemsAndItsCard()
        {
            using GameHost host = Market();
            var dynamicModel = host.Container.Resolve<MarketGameDynamicModel>("localplayer");
            Assert.True(host.WaitUntil(() => GameHost.FindActive("SaleButton") != null, 2f), "no sale button");
            Assert.True(host.Click("SaleButton"));
            UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-sale";
            host.Click("SaleMenu_buyButton");
            // The sale's research card arriving marks the purchase as done; the two-second wait
            // then covers the gems.
            Assert.True(host.WaitUntil(() => dynamicModel.GetPremiumResearch("SHOP_SPEED_FRUIT") != null, 5f), "the sale's card never came");
            host.Wait(2f);
            Assert.Equal(1, dynamicModel.GetPremiumResearch("SHOP_SPEED_FRUIT").level);
            // The sale's 100 gems match on client and server.
            Assert.Equal((100, 100.0), (Client(host, "gems"), Server(host, "gems")));
            // A bought sale is removed from the model and its button is gone.
            Assert.Null(dynamicModel.GetSale("SALE_1"));
            Assert.Null(GameHost.FindActive("SaleButton"));

            // A new login brings the card and no sale from the server.
            host.Container.Resolve<zaltanix.kernel.RestartManager>().Restart();
            Assert.True(host.WaitUntil(() => host.MarketEntered && host.Find<GameplaySystem>()?.GetMarketModel() != null, 30f));
            Assert.Equal(1, host.Container.Resolve<MarketGameDynamicModel>("localplayer").GetPremiumResearch("SHOP_SPEED_FRUIT").level);
            Assert.Null(host.Container.Resolve<MarketGameDynamicModel>("localplayer").GetSale("SALE_1"));
        }

        [Fact]
        public void AnInGameOfferExchangesWhatThePlayerCanPayAndAConversionSurvivesANewLogin()
        {
            using GameHost host = Market();
            // No gems yet: the offer is refused, nothing changes.
            Assert.NotEqual(1, BuyInGame(host, "GOLD_1").result);
            // The refused offer leaves the gold at zero on both sides.
            Assert.Equal(PURCHASE_RESULT.ERROR, host.Container.Resolve<IInGameSystem>().LastPurchaseResult);
            Assert.Equal((0, 0.0), (Client(host, "gold"), Server(host, "gold")));

            GoldFromTheServer(host);
            // 100 gems less the offer's 10 leaves 90, and the offer adds 1000 gold.
            Assert.Equal((90, 1000), (Client(host, "gems"), Client(host, "gold")));
            Assert.Equal((90.0, 1000.0), (Server(host, "gems"), Server(host, "gold")));

            // 500 gold for 5 gems (the city menu loads the conversion rules).
            Assert.True(host.Click("CityButton"));
            Assert.True(host.Container.Resolve<UserController>().ConvertResourcesFromPremium("gems", "gold", 500));
            // Waiting for the server's 1500 before restarting makes the new login load the
            // converted values.
            Assert.True(host.WaitUntil(() => Server(host, "gold") == 1500, 5f), "the server never converted");
            host.Container.Resolve<zaltanix.kernel.RestartManager>().Restart();
            Assert.True(host.WaitUntil(() => host.MarketEntered && host.Find<GameplaySystem>()?.GetMarketModel() != null, 30f));
            // 90 − 5 = 85 gems and 1000 + 500 = 1500 gold come back from the login.
            Assert.Equal((85, 1500), (Client(host, "gems"), Client(host, "gold")));
        }

        [Fact]
        public void APaidResearchCardOwnsItsResearchAndABuiltShopsCardShows()
        {
            using GameHost host = Market();
            // Cards are keyed by research id.
            var cards = host.Find<ShopPart.ShopScreen>().cards;
            Assert.False(cards["SHOP_SPEED_FRUIT"].gameObject.activeSelf);
            host.Find<GameplaySystem>().GetMarketModel().money = 1e6;
            Assert.True(host.Find<GameplaySystem>().MarketSystem.LevelUpGenerator("FRUIT"));
            // Building the fruit shop is what reveals its research card.
            Assert.True(cards["SHOP_SPEED_FRUIT"].gameObject.activeSelf);

            UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-card";
            host.Click("EpicResearch_MONEY_VAN_INAPP_upgradeButton");
            // The click asks the store for the card's own product.
            Assert.Contains("money_van_card", UnityEngine.Purchasing.Store.purchasesAsked);
            var dynamicModel = host.Container.Resolve<MarketGameDynamicModel>("localplayer");
            Assert.True(host.WaitUntil(() => dynamicModel.GetPremiumResearch("MONEY_VAN_INAPP") != null, 5f), "the research never came");
            Assert.Equal(1, dynamicModel.GetPremiumResearch("MONEY_VAN_INAPP").level);
            // The card is paid through the store, so no gems are added or spent.
            Assert.Equal(0, Client(host, "gems"));
        }

        [Fact]
        public void ASpinSpendsItsCostAndAddsItsPrizes()
        {
            using GameHost host = Market();
            GoldFromTheServer(host);
            GachaPrizesModel[] prizes = null;
            // Any spin error fails the test at once.
            host.Container.Resolve<zaltanix.gacha.GachaSpinSystem>().LaunchSpin("DAILY", p => prizes = p, e => Assert.Fail("spin error " + e));
            Assert.True(host.WaitUntil(() => prizes != null, 10f), "no spin reply");
            // Won totals the prizes whose json matches the resource.
            int Won(string resource) => prizes.Where(p => p.json == resource).Sum(p => p.value);
            // The expected gold takes 50 off the 1000 for the spin and adds whatever gold was won.
            Assert.Equal((1000 - 50 + Won("gold"), 90 + Won("gems")), (Client(host, "gold"), Client(host, "gems")));
            Assert.Equal((double)Client(host, "gold"), Server(host, "gold"));
        }

        [Fact]
        public void AChestStartedOpeningFinishesAfterItsTimeAndGivesItsPrizes()
        {
            using GameHost host = Market();
            var chests = host.Container.Resolve<IWarehouse<ChestModel>>();
            var system = host.Container.Resolve<ChestSystem>();
            int error = 0;
            bool started = false;
            system.StartOpen("chest1", () => started = true, e => error = e);
            // Either callback ends the wait; the open state below shows which one came.
            Assert.True(host.WaitUntil(() => started || error != 0, 10f));
            ChestDynamicModel chest = chests.Find("chest1").data;
            Assert.True(chest.isOpening);
            Assert.Equal(3600, (chest.finishOpenTime - chest.startOpenTime).TotalSeconds);   // the wood chest's time_to_open

            // Finishing an hour early is refused with ChestsInvalidTime.
            system.FinishOpen("chest1", "chest1", p => { }, e => error = e);
            Assert.Equal(zaltanix.ErrorCodes.ChestsInvalidTime, error);
            // A one-second frame step makes the hour take 3600 frames instead of 216000.
            EngineLoop.frameStep = 1f;
            host.KernelSettings.maxInactivityDuration = 7200;   // the player waits for the chest without a touch
            // The finally block restores the 1/60 step even if the wait throws, so later tests run
            // at the normal rate.
            try { host.Wait(3600f); }
            finally { EngineLoop.frameStep = 1f / 60f; }
            GachaPrizesModel[] prizes = null;
            system.FinishOpen("chest1", "chest1", p => prizes = p, e => error = e);
            Assert.True(host.WaitUntil(() => prizes != null, 10f), "the chest never opened: " + error);
            Assert.NotEmpty(prizes);
            // Starting from zero gold, the client's gold equals the chest's gold prizes.
            Assert.Equal(prizes.Where(p => p.json == "gold").Sum(p => p.value), Client(host, "gold"));
            Assert.Equal((double)Client(host, "gold"), Server(host, "gold"));
            // An opened chest is removed from the warehouse.
            Assert.Null(chests.Find("chest1"));
        }
    }
}
