/*
 * Drives the market's menus and popups through the booted Player scene by clicking named scene
 * objects. Each test boots a host, waits for the market model, then sets model fields directly. It
 * checks screen texts, button state, popup visibility and model values. Waits between a click and
 * a check give menus, labels and tweens time to update before they are read. Click returns a bool
 * that most tests assert, so a renamed or missing object fails at the click rather than at a later
 * check.
 */
using System.Collections.Generic;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.Messaging;

namespace Game.Tests
{
    /// <summary>The market's menus and popups as the Player's scene holds them, driven by clicks.</summary>
    public class MenusTests
    {
        /// <summary>
        /// Boots and waits in two stages: up to 30 seconds for the market to be entered, then up to
        /// 5 more for the gameplay system's market model to exist. The market system is handed back
        /// through the out parameter so tests can read and change its model without the UI.
        /// </summary>
        private static GameHost Market(out MarketSystem market)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != null, 5f), "the market never started");
            market = gameplay.MarketSystem;
            return host;
        }

        [Fact]
        public void TheMainMenuShowsMoneyAndIncomeAndTheOfficeManagersParkingButtonLevelsTheParking()
        {
            using GameHost host = Market(out MarketSystem market);
            MarketModel model = market.GetModel();
            // Money is written straight into the model, skipping any earning; the 1.5-second wait
            // lets the labels pick it up.
            model.money = 1000;
            host.Wait(1.5f);
            // 1000 is expected to appear abbreviated as "1K".
            Assert.Contains("MoneyLabel: 1K", host.ScreenTexts());
            // Income depends on the running market, so only the label's prefix and "/s" suffix are
            // checked.
            Assert.Contains(host.ScreenTexts(), t => t.StartsWith("IncomeLabel: ") && t.EndsWith("/s"));

            // Level and price are read before the click so the results can be compared: the level
            // rises by one and money falls by exactly the price, 1000 minus price.
            int level = model.zones["PARKING"].level;
            double price = model.zones["PARKING"].GetLevelUpPrice();
            Assert.True(host.Click("OfficeManagerButton"));
            host.Wait(1f);
            // The price text is matched against the double's default string form.
            Assert.Contains("ParkingUpgradePrice: " + price, host.ScreenTexts());
            Assert.True(host.Click("ParkingUpgrade"));
            Assert.Equal(level + 1, model.zones["PARKING"].level);
            Assert.Equal(1000 - price, model.money);
        }

        [Fact]
        public void TheEvolveButtonIsDisabledWhenTheMarketCannotPayAndEvolvesWhenItCan()
        {
            using GameHost host = Market(out MarketSystem market);
            MarketModel model = market.GetModel();
            // The cost of evolution + 1 is the threshold both halves of the test sit on, one below
            // it and one above it.
            double cost = market.GetEvolutionCost(model.evolution + 1);

            // Short of the price: the menu opens on the current level; the next page's evolve
            // button takes no input.
            model.money = cost - 1;
            Assert.True(host.Click("EvolutionButton"));
            host.Wait(1f);
            // With money short, the menu opens on the current level, where no evolve button is
            // active, so FindActive returns null.
            Assert.Null(GameHost.FindActive("EvolveButton"));
            Assert.True(host.Click("EvolutionRightArrow"));
            host.Wait(1f);
            // On the next level's page the button exists but is not interactable.
            Assert.False(GameHost.FindActive("EvolveButton").GetComponent<Button>().interactable);
            // The click result is left unchecked because the button takes no input; evolution must
            // still be 0.
            host.Click("EvolveButton");
            Assert.Equal(0, model.evolution);

            // With the price covered it opens on the next level and the button evolves.
            Assert.True(host.Click("EvolutionMenuClose"));
            host.Wait(1f);
            // One above the cost makes the menu open directly on the next level, so no arrow click
            // is needed.
            model.money = cost + 1;
            Assert.True(host.Click("EvolutionButton"));
            host.Wait(1f);
            Assert.True(GameHost.FindActive("EvolveButton").GetComponent<Button>().interactable);
            Assert.True(host.Click("EvolveButton"));
            // The evolution is checked right after the click, with no wait, so evolving happens
            // within the click.
            Assert.Equal(1, model.evolution);
        }

        [Fact]
        public void TwoPopupsAskedForAtOnceAreShownOneAfterTheOther()
        {
            using GameHost host = Market(out MarketSystem market);
            PopupsSystem popups = host.Find<UISystem>().Popups;
            // Passing true lets GetComponentInChildren find popups whose objects are still
            // inactive.
            FAQPopup faq = host.Find<UISystem>().GetComponentInChildren<FAQPopup>(true);
            UserPopup user = host.Find<UISystem>().GetComponentInChildren<UserPopup>(true);

            // Both popups are requested in the same frame; only the first may show while the
            // second waits its turn.
            popups.ShowFAQPopup();
            popups.ShowUserPopup();
            host.Wait(1f);
            Assert.True(faq.IsVisible);
            Assert.False(user.IsVisible);

            // Closing the FAQ popup is what lets the queued user popup appear.
            Assert.True(host.Click("FAQPopupClose"));
            host.Wait(1f);
            Assert.False(faq.IsVisible);
            Assert.True(user.IsVisible);
        }

        [Fact]
        public void ClaimingAQuestFromTheQuestsMenuPaysItsGoldOnce()
        {
            using GameHost host = Market(out MarketSystem market);
            MarketModel model = market.GetModel();
            // Money equals exactly the fruit shop's build cost, enough for LevelUpGenerator to
            // build it.
            model.money = model.zones["FRUIT"].BuildCost;
            Assert.True(market.LevelUpGenerator("FRUIT"));
            // The first shop runs the tutorials through (a tutorial's start closes the menus).
            var tutorials = host.SceneContainer(GameHost.MarketSceneName).Resolve<Zaltanix.IdleMarket.Tutorial.TutorialSystem>();
            // Waiting for the MoneyVans tutorial keeps a tutorial start from closing the quests
            // menu in the middle of the test.
            Assert.True(host.WaitUntil(() => tutorials.IsCompleted(Zaltanix.IdleMarket.Tutorial.ETutorial.MoneyVans), 3f));
            double prize = model.currentQuest.moneyPrize;
            Assert.True(prize > 0);

            var added = new List<double>();
            // Subscribing before the claim records every money delta, including any income that
            // arrives during the waits.
            host.Container.Resolve<IMessageBus>().Subscribe<MoneyAddedEvent>(e => added.Add(((MoneyAddedEvent)e).DeltaAmount));
            Assert.True(host.Click("QuestsButton"));
            host.Wait(1f);
            // The baseline money is read after the menu opens, so earlier income is not counted.
            double before = model.money;
            Assert.True(host.Click("QuestClaimButton"));
            // Either the quest id moving past "quest1" or the prize's delta arriving counts as the
            // claim having happened.
            Assert.True(host.WaitUntil(() => model.currentQuest.currentQuestId != "quest1" || added.Contains(prize), 5f));
            // The extra two seconds let a second payout, if there were one, arrive before
            // counting.
            host.Wait(2f);

            // Every coin the market gained came with its event, and the prize came once.
            double sum = 0;
            foreach (double d in added) sum += d;
            // Summing all recorded deltas onto the baseline must give the current money, to six
            // decimals.
            Assert.Equal(before + sum, model.money, 6);
            Assert.Single(added, d => d == prize);
        }

        [Fact]
        public void TheQuestNoticeSnapsBelowItsPlaceHiddenBeforeSlidingIn()
        {
            using GameHost host = Market(out MarketSystem market);
            // The widget is assembled by hand with all four references wired, outside any scene.
            var go = new GameObject("QuestInfoWidget");
            QuestInfoWidget widget = go.AddComponent<QuestInfoWidget>();
            widget.canvasGroup = go.AddComponent<CanvasGroup>();
            widget.label = new GameObject("QuestInfoLabel").AddComponent<TMPro.TextMeshProUGUI>();
            // Adding the Image, a UI Graphic, gives the object a RectTransform, which is why
            // GetComponent below finds one.
            widget.icon = go.AddComponent<Image>();
            widget.rectTransform = go.GetComponent<RectTransform>();

            widget.ShowInfo("quest done", null);
            // Within 0.1 seconds the widget must sit at exactly -328 with alpha 0, snapped into
            // place while invisible.
            Assert.True(host.WaitUntil(() => widget.rectTransform.anchoredPosition.y == -328f, 0.1f));
            Assert.Equal(0f, widget.canvasGroup.alpha);
            // After 0.6 seconds it has moved up 108 units to -220 (to three decimals) and is fully
            // opaque.
            host.Wait(0.6f);
            Assert.Equal(-220f, widget.rectTransform.anchoredPosition.y, 3);
            Assert.Equal(1f, widget.canvasGroup.alpha);
        }
    }
}
