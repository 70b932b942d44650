/*
 * Runs three market-scene checks on a fresh host each: a VIP guest's walk from its parked car to
 * the exit with an error log watch, a sales refresh against the local server's data, and each
 * market popup shown and hidden in turn. The popups part ends with a login error that must open
 * the new-version popup.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.VIP;
using Assert = Xunit.Assert;

namespace Game.Tests
{
    /// <summary>The VIP guest's walk, the sales refresh, and every popup opening and closing.</summary>
    public class VipSalesAndPopupsTests
    {
        [Fact]
        public void AParkedVipsGuestStepsOutWithoutErrorAndWalksTheVipPathToItsExit()
        {
            var errors = new List<string>();
            // Only entries that are neither plain logs nor warnings are collected, so errors,
            // assertions and exceptions fail the test.
            Application.LogCallback log = (text, stack, type) => { if (type != LogType.Log && type != LogType.Warning) errors.Add(text); };
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            MarketSystem market = host.Find<GameplaySystem>().MarketSystem;
            market.GetModel().money = market.GetModel().zones["FRUIT"].BuildCost;
            Assert.True(market.LevelUpGenerator("FRUIT"));
            market.DisableCarSpawn();
            ServerPart.LocalServer.VipGemsPrize = 0;   // a cash reward: the shops' path
            IronSource.Agent.SetVideoAvailable(true);
            // The player watches for longer than the device's inactivity limit without a touch.
            host.KernelSettings.maxInactivityDuration = 1000;
            VIPSystem vips = host.SceneContainer(GameHost.MarketSceneName).Resolve<VIPSystem>();
            Assert.True(host.WaitUntil(() => !vips.IsVIPZoneAvailable, 400f), "no VIP car came");
            PeopleModel guest = vips.FindPerson(vips.NewestVIPClientId).GetModel();
            // The log is watched only from the guest's arrival on, so errors during boot and
            // waiting do not count.
            Application.logMessageReceived += log;
            try
            {
                Assert.True(host.WaitUntil(() => guest.status == PeopleModel.eStatus.VIP_PATH, 60f), "the guest never stepped out");
                Assert.True(host.WaitUntil(() => guest.status == PeopleModel.eStatus.EXIT, 60f), "the guest never walked the path");
            }
            finally
            {
                // Unsubscribing in finally keeps the static log event from holding this test's
                // list after a failed wait.
                Application.logMessageReceived -= log;
            }
            Assert.Empty(errors);
        }
    
        [Fact]
        public void ASalesRefreshBringsTheServersSaleAndIncrementalSale()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            var dynamicModel = host.Container.Resolve<zaltanix.corebase.IGameDynamicModel>("localplayer");
            bool refreshed = false;
            // Refresh takes a success and a failure callback; only success sets refreshed, so a
            // failed refresh times out the wait.
            host.Container.Resolve<zaltanix.inapp.ISalesSystem>().Refresh(() => refreshed = true, () => { });
            Assert.True(host.WaitUntil(() => refreshed, 5f));

            var warehouse = host.Container.Resolve<Zaltanix.Core.Game.Base.Warehouses.IWarehouse<Zaltanix.Core.Game.Base.Model.Sales.ISale>>();
            Assert.Equal("gems_1", warehouse.Find("SALE_1").InApp.sku);
            var incremental = dynamicModel.GetIncrementalSale("SALE_1_SHOP_SPEED_FRUIT");
            // The incremental sale must come back untouched: base price 100 in gems, multiplier 2,
            // never purchased.
            Assert.Equal(("SHOP_SPEED_FRUIT", "gems", 100, 2, 0), (incremental.prize, incremental.resource, incremental.base_price, incremental.by_purchase_multiplier, incremental.times_purchased));
        }
    
        [Fact]
        public void EveryPopupOfTheMarketAndTheSplashOpensAndCloses()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            var popups = host.SceneContainer(GameHost.MarketSceneName).Resolve<Zaltanix.IdleMarket.UI.UISystem>().Popups;
            // Entries that can't convert to Action as method groups, because they take arguments
            // or return a value, are wrapped in lambdas.
            var shows = new System.Action[]
            {
                () => popups.ShowWaitingServerResponsePopup(), popups.ShowFAQPopup, popups.ShowUserPopup, popups.ShowPrivacyPopup,
                () => popups.ShowQuantitiesPopup(), () => popups.ShowLabelPopup("ERROR_TITLE", "ERROR_DESCRIPTION"),
            };
            // Each popup must be visible and then hidden before the next is shown, since
            // HasPopupVisible is a single flag for all of them.
            foreach (System.Action show in shows)
            {
                show();
                Assert.True(host.WaitUntil(() => popups.HasPopupVisible, 2f));
                popups.HideCurrentPopup();
                Assert.True(host.WaitUntil(() => !popups.HasPopupVisible, 2f));
            }
            bool accepted = false;
            popups.ShowBinaryChoicePopup("ERROR_TITLE", "ERROR_DESCRIPTION", () => accepted = true);
            Assert.True(host.WaitUntil(() => popups.HasPopupVisible, 2f));
            // The accept button must both run the callback and close the popup.
            Assert.True(host.Click("BinaryChoicePopup_acceptButton"));
            Assert.True(accepted);
            Assert.True(host.WaitUntil(() => !popups.HasPopupVisible, 2f));

            // A login error with the client-version code must open the new-version popup instead
            // of an error text.
            host.Container.Resolve<Zaltanix.Kernel.IMessageBusGlobalSubscriber>().Notify(new zaltanix.kernel.LoginErrorEvent(0, zaltanix.ErrorCodes.ClientVersionRequireUpdate));
            Assert.True(host.WaitUntil(() => host.Find<Zaltanix.IdleMarket.UI.Popups.NewVersionPopup>().IsVisible, 2f));
        }
    }
}
