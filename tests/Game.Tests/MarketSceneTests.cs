/*
 * Each test boots the game through GameHost, waits for the market scene and its model, then plays
 * it as a player would. It taps named objects, sets money on the model or calls the market and VIP
 * systems directly, and checks scene placement, audio sources, on-screen and notification texts,
 * evolution art names, VIP timing and popup input blocking. A using declaration disposes each host
 * at the end of its test, and the one log handler added is removed in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using LocalNotifications;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.VIP;

namespace Game.Tests
{
    /// <summary>The market scene as a new player meets it: the art's places, the parking's widget,
    /// sounds, texts, evolution visuals, VIP guests, menus and popups.</summary>
    public class MarketSceneTests
    {
        /// <summary>
        /// Waits up to 30 s for the boot to enter the market, then up to 5 s for both the model and
        /// an active FRUIT object, so the first tap on FRUIT has a target. The model handed out is
        /// the one current at return; an evolution later replaces it with a new instance.
        /// </summary>
        private static GameHost Market(out MarketModel model)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != null && GameHost.FindActive("FRUIT") != null, 5f));
            model = gameplay.GetMarketModel();
            host.Wait(2f);   // the splash fades and the boot scene is unloaded
            return host;
        }

        [Fact]
        public void ABuiltShopStandsAtItsPlaceOfTheMarketArtWhichLivesInTheMarketScene()
        {
            var errors = new List<string>();
            // Collects each logged message that starts with the given prefix while the shop is
            // built. Removing the handler in finally keeps it off later tests even when an assert
            // throws.
            Application.LogCallback log = (text, trace, type) => { if (text.StartsWith("No pos")) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                using GameHost host = Market(out MarketModel model);
                Assert.True(host.Click("FRUIT"));
                Assert.True(host.Click("ZoneBuildButton"));
                host.Wait(1f);
                // The place comes from the view, and the three checks need it to be in the market
                // scene, away from the origin, and exactly where the shop's controller stands.
                Transform place = host.Find<MarketView>().GetTransformFor("FRUIT");
                Assert.Equal(GameHost.MarketSceneName, place.gameObject.scene.name);
                Assert.NotEqual(Vector3.zero, place.position);
                Assert.Equal(place.position, model.generatorControllers["FRUIT"].transform.position);
                Assert.Empty(errors);
            }
            finally { Application.logMessageReceived -= log; }
        }

        [Fact]
        public void TappingTheParkingShowsItsWidgetWhoseHireButtonGrowsTheParking()
        {
            using GameHost host = Market(out MarketModel model);
            Zaltanix.IdleMarket.Generators.GeneratorModel parking = model.zones["PARKING"];
            Assert.True(host.Click("PARKING"));
            Assert.NotNull(GameHost.FindActive("ZoneHireButton"));
            double cost = parking.GetCostNextEmployee();
            int employees = parking.employeesBought;
            // One more than the next hire's cost, so a correct charge leaves exactly 1: with a
            // cost of 40 the player holds 41 and keeps 1.
            model.money = cost + 1;
            Assert.True(host.Click("ZoneHireButton"));
            Assert.Equal(employees + 1, parking.employeesBought);
            Assert.Equal(1, model.money);
        }

        [Fact]
        public void TheMusicPlaysAndOpeningAPopupPlaysItsSound()
        {
            using GameHost host = Market(out _);
            Transform audio = host.Find<Zaltanix.Core.Game.Audio.AudioSystem>().transform;
            Assert.Contains(audio.GetComponents<AudioSource>(), s => s.clip.name == "music" && s.loop && s.isPlaying);
            host.Find<UISystem>().Popups.ShowFAQPopup();
            // The popup's clip is checked with no wait, so its sound must already be playing when
            // ShowFAQPopup returns.
            Assert.Contains(audio.GetComponents<AudioSource>(), s => s.clip.name == "ui_open_popup" && s.isPlaying);
        }

        [Fact]
        public void NoKeyShowsWhereTheCodeReadsAText()
        {
            using GameHost host = Market(out _);
            // Matches an upper-case token with at least one underscore part, which is the shape of
            // an untranslated key: FRUIT_NAME matches, while FRUIT and +0 do not.
            var key = new Regex("^[A-Z][A-Z0-9]*(_[A-Z0-9]+)+$");
            host.Click("FRUIT");
            host.Click("ZoneBuildButton");
            host.Wait(5f);   // the tutorials that follow the first shop
            var texts = new List<string>();
            foreach (string menu in new[] { "OfficeManager", "Quests" })
            {
                Assert.True(host.Click(menu + "Button"));
                host.Wait(1f);
                // Each screen text keeps only what follows its first ": ", the part the player
                // reads.
                texts.AddRange(host.ScreenTexts().Select(t => t.Substring(t.IndexOf(": ") + 2)));
                host.Click(menu + "MenuClose");
                host.Wait(1f);
            }
            Assert.True(texts.Contains("+0"), string.Join(" | ", texts));   // the fruit research's bonus
            // Cancelling first means the list read below holds only what pausing the game
            // schedules; resuming afterwards returns the host to its running state.
            LocalNotificationService.CancelAll();
            Application.SendPause(true);
            texts.AddRange(LocalNotificationService.Scheduled.SelectMany(n => new[] { n.subtitle, n.ticker }));
            Application.SendPause(false);
            Assert.DoesNotContain(texts, t => key.IsMatch(t));
        }

        [Fact]
        public void AnEvolutionBringsItsOwnVisualsPrefix()
        {
            using GameHost host = Market(out MarketModel model);
            MarketView view = host.Find<MarketView>();
            Assert.Equal("", view.EvolutionVisualSetup.PrefabPrefix);
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            // One above the first evolution's cost, so BuyEvolution is not refused for money.
            model.money = gameplay.MarketSystem.GetEvolutionCost(1) + 1;
            gameplay.MarketSystem.BuyEvolution();
            // BuyEvolution replaces the model, so the wait compares against the instance taken at
            // boot and needs a new, non-null one.
            Assert.True(host.WaitUntil(() => gameplay.GetMarketModel() != model && gameplay.GetMarketModel() != null, 30f), "the evolved market never started");
            Assert.Equal("evo1", view.EvolutionVisualSetup.PrefabPrefix);
            Assert.StartsWith("market_evo1_lvl_", view.GeneralManager.transform.root.name);
            Assert.StartsWith("parking_evo1_lvl_", gameplay.MarketSystem.parkingController.GetComponent<Zaltanix.IdleMarket.Parking.ParkingView>().VisualElement.name);
        }

        [Fact]
        public void AClaimedVipGuestLeavesAndTheNextVipComesAndCashComesAsOftenAsTheDataSays()
        {
            using GameHost host = Market(out MarketModel model);
            model.money = model.zones["FRUIT"].BuildCost;
            GameplaySystem gameplay = host.Find<GameplaySystem>();
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            // Car spawning is switched off before the long waits, which still expect VIP cars to
            // arrive.
            gameplay.MarketSystem.DisableCarSpawn();
            host.KernelSettings.maxInactivityDuration = 10000;   // the player waits for the VIPs without a touch
            IronSource.Agent.SetVideoAvailable(true);
            VIPSystem vips = host.SceneContainer(GameHost.MarketSceneName).Resolve<VIPSystem>();
            // The zone turns unavailable while a VIP car holds it. The car and guest ids are read
            // at once, so the claim and the later comparison both use this car.
            Assert.True(host.WaitUntil(() => !vips.IsVIPZoneAvailable, 400f), "no VIP car came");
            int firstCar = vips.NewestVIPCarId;
            PeopleVIPController guest = vips.FindPerson(vips.NewestVIPClientId);
            Assert.True(host.WaitUntil(() => guest.GetModel().status == PeopleModel.eStatus.VIP_PATH, 60f), "the guest never stepped out");

            // Claiming the reward frees the zone once the guest has left. A different car id then
            // proves that a second VIP arrived rather than the first one lingering.
            vips.ClaimCarReward(firstCar);
            Assert.True(host.WaitUntil(() => vips.IsVIPZoneAvailable, 120f), "the claimed guest never left");
            Assert.True(host.WaitUntil(() => vips.NewestVIPCarId != firstCar, 400f), "no VIP came again");

            // SelectRandomReward is private and static, so reflection calls it 2000 times on the
            // VIP_0 template. At the data's even odds about 1000 picks are Money, and the window
            // allows 200 either way.
            MethodInfo select = typeof(VIPSystem).GetMethod("SelectRandomReward", BindingFlags.NonPublic | BindingFlags.Static);
            var template = host.Container.Resolve<MarketGameStaticModel>().GetMoneyVan("VIP_0");
            int cash = Enumerable.Range(0, 2000).Count(_ => (PeopleModel.RewardType)select.Invoke(null, new object[] { template }) == PeopleModel.RewardType.Money);
            Assert.InRange(cash, 800, 1200);   // the data's 50 in 100
        }

        [Fact]
        public void TheOpenEvolutionMenuIsVisible()
        {
            using GameHost host = Market(out _);
            Assert.True(host.Click("EvolutionButton"));
            host.Wait(1f);
            Assert.True(host.Find<UISystem>().HasMenuVisible);
        }

        [Fact]
        public void ATapBehindAQueuedPopupSelectsNothing()
        {
            using GameHost host = Market(out _);
            PopupsSystem popups = host.Find<UISystem>().Popups;
            popups.ShowFAQPopup();
            popups.ShowUserPopup();
            host.Wait(1f);
            // Closing the front popup leaves the queued user popup showing, which must still
            // swallow the tap on OFFICE: nothing is selected and its menu never opens.
            Assert.True(host.Click("FAQPopupClose"));
            host.Wait(1f);
            Assert.True(popups.HasPopupVisible);
            host.Click("OFFICE");
            Assert.Null(host.Find<SelectSystem>().Selected);
            Assert.Null(GameHost.FindActive("OfficeManagerMenu"));
        }
    }
}
