/*
 * Drives buildings and the gacha spin from a booted host through button clicks by name and through
 * container services. BootWithTavern sets the local player's resources and opens the city menu.
 * The tests then check the gold amount, the BuildingSystem's list, the request names in
 * ServerPart.LocalServer.Received, and the events or analytics that result. Long host.Wait calls
 * of 65 seconds move the host past a build's timer.
 */
using System.Linq;
using Player;
using UniRx;
using Xunit;
using Zenject;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.game.ui;

namespace Game.Tests
{
    /// <summary>
    /// Buildings from the Player: the city buildings menu drives BuildingSystem over the Haxe
    /// rules, its calls reach the server stand-in and the events dispatcher finishes expired builds.
    /// </summary>
    public class BuildingsTests
    {
        private static GameHost BootWithTavern(int gold)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            // The data's TAVERN is the menu's one template.
            var user = host.Container.ResolveId<UserModel>("localplayer");
            // The dictionary is replaced as a whole, so gold and gems are the only resources the
            // player holds.
            user.resources = new System.Collections.Generic.Dictionary<string, ReactiveProperty<int>>
            {
                ["gold"] = new ReactiveProperty<int>(gold), ["gems"] = new ReactiveProperty<int>(0),
            };
            // Asserting the click makes the test fail here if the city button is missing.
            Assert.True(host.Click("CityButton"));
            return host;
        }

        [Fact]
        public void CityMenuCreatesABuildingThatTheDispatcherFinishes()
        {
            using GameHost host = BootWithTavern(1000);
            CityBuildingMenu menu = host.Find<CityBuildingMenu>();
            BuildingSystem system = host.Container.Resolve<BuildingSystem>();
            UserController user = host.Container.Resolve<UserController>();

            Assert.Equal(1000, user.GetResourceAmount("gold"));
            Assert.True(host.Click("CreateButton"));
            Assert.Equal("SUCCESS", menu.resultLabel.text);
            Building tavern = Assert.Single(system.buildings);
            Assert.True(tavern.IsBuilding);
            // Creating the tavern costs 100 gold, leaving 1000 − 100 = 900, and the building
            // starts out still under construction.
            Assert.Equal(900, user.GetResourceAmount("gold"));
            // The server's record of the request is awaited separately because it can arrive after
            // the local result.
            Assert.True(host.WaitUntil(() => ServerPart.LocalServer.Received.Contains("Buildings/Create"), 10f));

            int finished = 0;
            // The subscription is made after the create, so only the finish is counted. After 65
            // seconds exactly one finish event has arrived, and the level is still 0.
            host.Container.Resolve<Zaltanix.Messaging.IMessageBus>().Subscribe<Zaltanix.Core.Game.Base.Events.BuildingFinishedEvent>(e => finished++);
            host.Wait(65f);
            Assert.Equal(1, finished);
            Assert.False(tavern.IsBuilding);
            Assert.Equal(0, tavern.Level);
            Assert.Contains("Buildings/FinishLevelUp", ServerPart.LocalServer.Received);
        }

        /// <summary>
        /// Keeps only ResourceEvents, so that Sent holds one entry for each resource change the
        /// checks let through.
        /// </summary>
        private class RecordingAnalytics : Zaltanix.Core.Analytics.IAnalyticsProvider
        {
            public readonly System.Collections.Generic.List<Zaltanix.Core.Analytics.ResourceEvent> Sent = new System.Collections.Generic.List<Zaltanix.Core.Analytics.ResourceEvent>();
            public void Initialize() { }
            public void SetUserId(string userId) { }
            public void SetCurrencyCode(string currencyCode) { }
            public void Pause() { }
            public void Resume() { }
            public bool SendEvent(Zaltanix.Core.Analytics.IEvent e) { if (e is Zaltanix.Core.Analytics.ResourceEvent r) Sent.Add(r); return true; }
        }

        [Fact]
        public void ServerRepliesToCreateBuildAndCancelPassTheChecksAndARefundOverTheCapTakesNothing()
        {
            using GameHost host = BootWithTavern(1000);
            BuildingSystem system = host.Container.Resolve<BuildingSystem>();
            UserController user = host.Container.Resolve<UserController>();
            // An analytics provider records what the checks let through.
            var analytics = new RecordingAnalytics();
            // Injecting the system again with the recorder as an extra argument gives it the
            // recorder as its analytics provider.
            host.Container.Inject(system, new object[] { analytics });

            Assert.True(host.Click("CreateButton"));
            Assert.True(host.WaitUntil(() => analytics.Sent.Count == 1, 10f), "the create's check failed");
            Assert.Equal(("Build", "Tavern", 100, "gold"), (analytics.Sent[0].ItemType, analytics.Sent[0].ItemId, analytics.Sent[0].ResourceAmount, analytics.Sent[0].ResourceType));
            host.KernelSettings.maxInactivityDuration = 1000;   // the player waits for the build without a touch
            host.Wait(65f);
            Assert.Equal(0, system.buildings[0].Level);

            Assert.True(host.Click("Cell 0"));
            Assert.True(host.Click("BuildButton"));
            // Building the next level costs 200 gold: 900 − 200 = 700.
            Assert.Equal(700, user.GetResourceAmount("gold"));
            Assert.True(host.WaitUntil(() => analytics.Sent.Count == 2, 10f), "the build's check failed");
            Assert.Equal(200, analytics.Sent[1].ResourceAmount);

            // The refund of 200 meets a stock of 700 over the level-0 storage cap of 100: nothing is added.
            Assert.True(host.Click("CancelButton"));
            Assert.Equal(700, user.GetResourceAmount("gold"));
            Assert.True(host.WaitUntil(() => analytics.Sent.Count == 3, 10f), "the cancel's check failed");
            // The cancel is still recorded as an Addition, even though the cap leaves the gold at
            // 700.
            Assert.Equal(("Cancel", Zaltanix.Core.Analytics.ResourceEvent.EType.Addition), (analytics.Sent[2].ItemType, analytics.Sent[2].OperationType));

            // A building cancelled while it is being created is removed, which its check accepts.
            Assert.True(host.Click("CreateButton"));
            Assert.True(host.WaitUntil(() => analytics.Sent.Count == 4, 10f), "the second create's check failed");
            // Cell 1 is the second building, which is still being created. Cancelling it removes
            // it, which leaves a single building.
            Assert.True(host.Click("Cell 1"));
            Assert.True(host.Click("CancelButton"));
            Assert.True(host.WaitUntil(() => analytics.Sent.Count == 5, 10f), "the cancel of a building being created failed its check");
            Assert.Equal("Cancel", analytics.Sent[4].ItemType);
            Assert.Single(system.buildings);
        }

        [Fact]
        public void GachaSpinChecksTheResourceThenSpinsThroughTheServer()
        {
            using GameHost host = BootWithTavern(40);
            // The DAILY spin costs 50 gold, and the player starts with 40, so the first spin must
            // fail.
            host.Container.Resolve<Zaltanix.IdleMarket.Model.MarketGameStaticModel>().SetGachaSpin("DAILY", new GachaSpinStaticModel
            {
                id = "DAILY", active = true, gacha = "box", resource = "gold", amount = 50,
                start_date = new System.DateTime(2000, 1, 1), end_date = new System.DateTime(2100, 1, 1),
            });
            var spins = host.Container.Resolve<zaltanix.gacha.GachaSpinSystem>();
            int error = 0;
            zaltanix.coreserver.calls.gachas.GachaPrizesModel[] prizes = null;

            spins.LaunchSpin("DAILY", p => prizes = p, e => error = e);
            // The error arrives right away, from the local resource check, before any server call.
            Assert.Equal(zaltanix.ErrorCodes.SpinNotEnoughResources, error);

            // GoldFromTheServer brings the gold to the 1000 that the formula below starts from.
            PurchaseRewardsTests.GoldFromTheServer(host);
            spins.LaunchSpin("DAILY", p => prizes = p, e => error = e);
            Assert.True(host.WaitUntil(() => prizes != null, 10f));
            Assert.Contains("Gacha/Spin", ServerPart.LocalServer.Received);
            // The spin spends nothing locally: the server's reply carries the result.
            Assert.Equal(1000 - 50 + prizes.Where(p => p.json == "gold").Sum(p => p.value), host.Container.Resolve<UserController>().GetResourceAmount("gold"));
        }
    }
}
