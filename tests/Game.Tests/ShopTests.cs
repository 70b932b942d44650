/*
 * Checks the market scene's purchase paths end to end: the shop tile and sale menu buying through
 * the store, epic research cards levelled with gems or bought as in-apps, and the review prompt
 * asked by a PlayMaker action and by shop builds. Helpers boot to a running market, read the local
 * player's gems, find the label popup that shows errors, and read a card's private TextMeshPro
 * labels by reflection. In these tests a purchase made without Store.nextPaidReceipt set ends in
 * the error popup. Every sku asked of the store lands in Store.purchasesAsked.
 */
using System.Reflection;
using Player;
using TMPro;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.Utils;

namespace Game.Tests
{
    /// <summary>The market's purchase widgets, the premium researches and the review prompt, as the Player's market scene holds them.</summary>
    public class ShopTests
    {
        /// <summary>
        /// After the market's model is up, a further 0.1 seconds passes before the tests click the
        /// scene's widgets.
        /// </summary>
        private static GameHost Market()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != null, 5f));
            host.Wait(0.1f);
            return host;
        }

        private static int Gems(GameHost host)
        {
            // Reads the gems entry of the localplayer user's resources. A resources dictionary
            // without gems makes the indexer throw.
            return host.Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer").resources["gems"].Value;
        }

        private static LabelPopup Label(GameHost host)
        {
            // Passing true includes inactive children, so the popup is found even while hidden.
            // Callers check activeSelf themselves.
            return host.Find<Zaltanix.IdleMarket.UI.PopupsSystem>().GetComponentInChildren<LabelPopup>(true);
        }

        private static string Text(Object card, string field)
        {
            // Reads a private instance field by name and returns its label's text. A wrong field
            // name makes GetField return null, and the call then throws.
            return ((TextMeshProUGUI)card.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card)).text;
        }

        [Fact]
        public void TheShopTileBuysThroughTheStoreUnpaidShowsTheErrorAndPaidGrantsItsGems()
        {
            using GameHost host = Market();
            // No paid receipt is set, so the sku is asked, the error popup shows and the gems stay
            // at 0.
            host.Click("ShopInAppBuy");
            Assert.Contains("gems_1", UnityEngine.Purchasing.Store.purchasesAsked);
            Assert.True(host.WaitUntil(() => Label(host).TitleKey == "ERROR_TITLE" && Label(host).gameObject.activeSelf, 5f), "the error popup was never shown");
            Assert.Equal(0, Gems(host));
            host.Click("LabelPopupClose");
            // Lets the popup close before the second purchase.
            host.Wait(1f);

            UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-shop";
            host.Click("ShopInAppBuy");
            Assert.True(host.WaitUntil(() => Gems(host) == 100, 5f), "the paid in-app's 100 gems never came");
            // The count is checked again after the gems' fly animation, so it must still read 100
            // once that ends.
            host.Wait(2f);   // the gems' flight ends where it started
            Assert.Equal(100, Gems(host));
        }

        [Fact]
        public void AnEpicCardLevelsItsResearchWithGemsAndTheMarketAppliesItAgainAfterARestart()
        {
            using GameHost host = Market();
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            // Enough money to build FRUIT, whose research card shows only once the shop is built.
            gameplay.GetMarketModel().money = 1e6;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));   // the card of a shop shows once it is built
            var dynamicModel = host.Container.Resolve<MarketGameDynamicModel>("localplayer");

            // No gems: the server refuses the level-up.
            host.Find<ShopPart.ShopScreen>().RefreshCards();
            Assert.True(host.Click("EpicResearch_SHOP_SPEED_FRUIT_upgradeButton"));
            // The refusal is seen only as the server having received the LevelUpPremium call. The
            // half-second wait lets its reply arrive before checking that nothing changed.
            Assert.True(host.WaitUntil(() => { lock (ServerPart.LocalServer.Received) return ServerPart.LocalServer.Received.Contains("InApp/LevelUpPremium"); }, 5f));
            host.Wait(0.5f);
            Assert.Null(dynamicModel.GetPremiumResearch("SHOP_SPEED_FRUIT"));
            Assert.Equal(0, Gems(host));

            UnityEngine.Purchasing.Store.nextPaidReceipt = "receipt-gems";
            host.Click("ShopInAppBuy");
            Assert.True(host.WaitUntil(() => Gems(host) == 100, 5f));
            host.Wait(2f);
            host.Click("EpicResearch_SHOP_SPEED_FRUIT_upgradeButton");
            Assert.True(host.WaitUntil(() => dynamicModel.GetPremiumResearch("SHOP_SPEED_FRUIT") != null, 5f), "the level-up never came");
            Assert.Equal(1, dynamicModel.GetPremiumResearch("SHOP_SPEED_FRUIT").level);
            // Level 1 cost 10 of the 100 gems, leaving 90, and brings FRUIT's speed multiplier to
            // 0.9, compared to 3 decimals.
            Assert.Equal(90, Gems(host));
            Assert.Equal(0.9, host.SceneContainer(GameHost.MarketSceneName).Resolve<PremiumResearchRuntimeModel>().GetSpeedMultiplier("FRUIT"), 3);
            Assert.Equal("1", Text(host.Find<ShopPart.ShopScreen>().cards["SHOP_SPEED_FRUIT"], "_levelValueLabel"));

            // A restart logs in again: the new market applies the player's researches as it starts.
            host.Container.Resolve<zaltanix.kernel.RestartManager>().Restart();
            // Waits for a different GameplaySystem with a model, that is, the market the restart
            // built. The multiplier is then read from that new market scene's container.
            Assert.True(host.WaitUntil(() => host.Find<GameplaySystem>() != gameplay && host.Find<GameplaySystem>()?.GetMarketModel() != null, 30f), "the market never started again");
            Assert.Equal(0.9, host.SceneContainer(GameHost.MarketSceneName).Resolve<PremiumResearchRuntimeModel>().GetSpeedMultiplier("FRUIT"), 3);
        }

        [Fact]
        public void AnInAppEpicCardShowsTheStoresPriceAndItsUnpaidPurchaseShowsTheError()
        {
            using GameHost host = Market();
            var screen = host.Find<ShopPart.ShopScreen>();
            EpicResearchWidget card = screen.cards["MONEY_VAN_INAPP"];
            // The price is set before the in-app data is requested, so the card refresh reads 0.99
            // for the money_van_card sku.
            UnityEngine.Purchasing.Store.SetPrice("money_van_card", 0.99m, "USD");
            ((zaltanix.inapp.NativeInAppSystem)host.Container.Resolve<zaltanix.inapp.INativeInAppSystem>()).RequestInAppsData();
            screen.RefreshCards();
            // The store's price of the card's in-app (looked up by its sku; by the in-app id it
            // showed the pseudoprice, 199).
            Assert.Equal("0.99", Text(card, "_priceValueInAppLabel"));

            host.Click("EpicResearch_MONEY_VAN_INAPP_upgradeButton");
            // An in-app card's upgrade asks the store for its sku rather than levelling with gems.
            // Without a receipt that purchase fails into the error popup.
            Assert.Contains("money_van_card", UnityEngine.Purchasing.Store.purchasesAsked);
            Assert.True(host.WaitUntil(() => Label(host).TitleKey == "ERROR_TITLE" && Label(host).gameObject.activeSelf, 5f), "the error popup was never shown");
        }

        [Fact]
        public void ACardSetToAResearchThePlayerDoesNotOwnShowsLevelZero()
        {
            using GameHost host = Market();
            var dynamicModel = host.Container.Resolve<MarketGameDynamicModel>("localplayer");
            // The player owns level 2 of SHOP_SPEED_FRUIT but has no entry for MONEY_VAN_INAPP.
            dynamicModel.premiumResearches["SHOP_SPEED_FRUIT"] = new PremiumResearchDynamicModel { templateId = "SHOP_SPEED_FRUIT", level = 2 };
            EpicResearchWidget card = host.Find<ShopPart.ShopScreen>().cards["MONEY_VAN_INAPP"];
            card.SetResearch("SHOP_SPEED_FRUIT");
            card.RefreshVisuals();
            Assert.Equal("2", Text(card, "_levelValueLabel"));
            // Reused for another research: it kept the owned level 2.
            card.SetResearch("MONEY_VAN_INAPP");
            card.RefreshVisuals();
            // A research missing from premiumResearches reads as level 0, not the level left from
            // the card's previous research.
            Assert.Equal("0", Text(card, "_levelValueLabel"));
        }

        /// <summary>An FSM whose one state runs the review action.</summary>
        private static Zaltanix.IdleMarket.Utils.Android.AskForGooglePlayReview Ask(Zenject.DiContainer scene)
        {
            // The action needs the scene's bindings injected before the FSM runs it. Start enters
            // the only state, Ask, which runs the action there.
            var ask = new Zaltanix.IdleMarket.Utils.Android.AskForGooglePlayReview();
            scene.Inject(ask);
            var fsm = new GameObject("ReviewFsm").AddComponent<PlayMakerFSM>();
            fsm.Fsm.States = new[] { new HutongGames.PlayMaker.FsmState("Ask", new HutongGames.PlayMaker.FsmStateAction[] { ask }) };
            fsm.Fsm.Start();
            return ask;
        }

        [Fact]
        public void TheReviewPromptAsksWithItsChoicePopupAfterAShopBuildOpensTheStoreWhenAcceptedAndIsThenRefused()
        {
            using GameHost host = Market();
            var scene = host.SceneContainer(GameHost.MarketSceneName);
            var review = scene.Resolve<ReviewSystem>();
            var popups = host.Find<Zaltanix.IdleMarket.UI.PopupsSystem>();
            // The tutorial's PlayMaker action asks for the review (and for one on the next shop builds).
            var ask = Ask(scene);
            // Running the action has also armed an ask on the next shop build.
            Assert.True(review.HasToAskForReviewOnShopBuild);
            Assert.True(host.WaitUntil(() => popups.HasPopupVisible, 2f), "the choice popup was never shown");
            Assert.Equal(1, review.AskCount);
            // The action stays unfinished while its choice popup waits, and the cancel button
            // finishes it.
            Assert.False(ask.Finished);
            Assert.True(host.Click("BinaryChoicePopup_cancelButton"));
            Assert.True(ask.Finished);
            host.Wait(1f);   // the popup fades out

            // The first shops are built in their tutorials (no ask); the next one built asks again.
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            gameplay.GetMarketModel().money = 1e6;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("BAKERY"));
            var tutorials = scene.Resolve<Zaltanix.IdleMarket.Tutorial.TutorialSystem>();
            // Once no tutorial runs, AskCount still reads 1: the FRUIT and BAKERY builds did not
            // ask.
            Assert.True(host.WaitUntil(() => !tutorials.IsAnyTutorialRunning, 5f));
            Assert.Equal(1, review.AskCount);
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("MEAT"));
            Assert.True(host.WaitUntil(() => popups.HasPopupVisible, 2f), "the shop build never asked");
            Assert.Equal(2, review.AskCount);
            Assert.True(host.Click("BinaryChoicePopup_acceptButton"));
            // openedUrls records each opened URL, and [^1] takes the last one, the store page
            // opened on accept.
            Assert.Equal("market://details?id=YOUR_APP_PACKAGE_ID", Application.openedUrls[^1]);
            Assert.True(host.WaitUntil(() => !popups.HasPopupVisible, 2f));

            // Reviewed: a third ask is refused at once.
            bool finished = false;
            // After an accepted review, the ask calls back at once with no popup and leaves
            // AskCount unchanged.
            review.AskForReview(() => finished = true);
            Assert.True(finished);
            host.Wait(0.5f);
            Assert.False(popups.HasPopupVisible);
            Assert.Equal(2, review.AskCount);
        }

        [Fact]
        public void TheSaleButtonOpensTheSalesMenuWhosePurchaseTheStoreDeclinesWithTheError()
        {
            using GameHost host = Market();
            var dynamicModel = host.Container.Resolve<zaltanix.corebase.IGameDynamicModel>("localplayer");
            // The sale ends an hour after the server's current time, so it is still running when
            // the warehouses refresh.
            int now = host.Container.Resolve<zaltanix.coreserver.controllers.ServerTimeController>().GetServerTimestamp();
            dynamicModel.SetSale("SALE_1", new Zaltanix.Core.Game.Base.Model.Sales.SaleDynamicModel { id = "SALE_1", in_app = "GEMS_1", end_time = now + 3600 });
            // Rebuilds the sales warehouses from the dynamic model before the SaleButton is
            // clicked. The short wait lets the scene pick up the new sale.
            host.Container.Resolve<zaltanix.inapp.ISalesSystem>().RefreshWarehouses();
            host.Wait(0.1f);
            Assert.True(host.Click("SaleButton"));
            var menu = host.Find<Zaltanix.IdleMarket.UI.SaleMenu>();
            Assert.True(host.WaitUntil(() => menu.IsVisible, 2f));
            // GEMS_1 grants 100 gems, shown with the localized resource name, and the menu's
            // EpicResearchView shows an amount of x1.
            Assert.Equal("+100 " + Language.Get("gems", "RESOURCES"), Text(menu, "_gemsLabel"));
            Assert.Equal("x1", Text(host.Find<EpicResearchView>(), "_amountLabel"));

            host.Click("SaleMenu_buyButton");
            Assert.Contains("gems_1", UnityEngine.Purchasing.Store.purchasesAsked);
            Assert.True(host.WaitUntil(() => Label(host).TitleKey == "ERROR_TITLE" && Label(host).gameObject.activeSelf, 5f), "the error popup was never shown");
            // The declined purchase leaves SALE_1 in the dynamic model.
            Assert.NotNull(dynamicModel.GetSale("SALE_1"));
        }
    }
}
