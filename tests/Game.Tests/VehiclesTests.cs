/*
 * Boots the game host into the market, builds the fruit shop so production is positive, stops
 * customer car spawning, and then drives money vans, the parking queue and VIP cars through waits
 * on the running game. Each test gets its own host from Market and disposes it through using. The
 * VIP tests set the local server's gem prize and the ad agent's video state, which are static,
 * before the host or the awaited guest reads them. Expected payouts are built from the model's
 * production per second times the van's or guest's multipliers, with money zeroed first so the
 * balance holds the payout alone.
 */
using Player;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.VIP;
using zaltanix.corebase;

namespace Game.Tests
{
    /// <summary>Money vans and VIP cars as the Player's market scene runs them.</summary>
    public class VehiclesTests
    {
        /// <summary>The market with the fruit shop built and no customers' cars.</summary>
        private static GameHost Market(out GameplaySystem gameplay, out MarketModel model)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            gameplay = host.Find<GameplaySystem>();
            GameplaySystem g = gameplay;
            // The model can still be null for some frames after the market is entered. The local g
            // exists because an out parameter can't be captured by a lambda.
            Assert.True(host.WaitUntil(() => g.GetMarketModel() != null, 5f));
            model = gameplay.GetMarketModel();
            // Money is set to exactly the fruit zone's build cost, which lets the level-up at the
            // next line succeed.
            model.money = model.zones["FRUIT"].BuildCost;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            // With no spawned customer cars, parking slot counts and queue indexes in the tests
            // depend only on the cars each test creates.
            gameplay.MarketSystem.DisableCarSpawn();
            // The player watches for longer than the device's inactivity limit without a touch.
            host.KernelSettings.maxInactivityDuration = 10000;
            return host;
        }

        [Fact]
        public void AVanComesOnItsTimerAndATapPaysProductionTimesItsMultiplier()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            // Click returns false here because nothing named MoneyVan0 exists yet.
            Assert.False(host.Click("MoneyVan0"));   // no van yet
            Assert.True(host.WaitUntil(() => UnityEngine.GameObject.Find("MoneyVan0") != null, 200f), "no van came");
            MoneyVanView van = UnityEngine.GameObject.Find("MoneyVan0").GetComponent<MoneyVanView>();
            // This tap's result is not asserted: it only checks that a tap during the drive-in
            // does not break the later payout.
            host.Click("MoneyVan0");                 // still parking in: not tappable
            Assert.True(host.WaitUntil(() => van.IsInteractable, 5f));
            model.money = 0;
            // For example, 2 per second of production times a van multiplier of 3 times a research
            // multiplier of 1 expects 6, compared to six decimal places.
            double expected = model.TotalProductionPerSecond * van.model.Multiplier
                * host.SceneContainer(GameHost.MarketSceneName).Resolve<PremiumResearchRuntimeModel>().moneyVanMultiplier;

            Assert.True(host.Click("MoneyVan0"));
            // The van is still found, so Click returns true, but a second payout would make the
            // Equal below fail.
            Assert.True(host.Click("MoneyVan0"));    // leaving: a second tap pays nothing
            Assert.Equal(expected, model.money, 6);
            Assert.True(host.WaitUntil(() => UnityEngine.GameObject.Find("MoneyVan0") == null, 5f), "the van never left");
        }

        [Fact]
        public void AVanSpawnedParkedAsTheTutorialDoesCanBeTappedAtOnce()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            MoneyVanView van = gameplay.MoneyVanSystem.SpawnVan();
            // Skipping the drive-in makes the van interactable at once, so no wait on
            // IsInteractable is needed.
            van.FinishTravelToParkingSlotInstantly();
            model.money = 0;

            Assert.True(host.Click(van.name));
            // Only a positive payout is checked, since the multipliers are not read in this test.
            Assert.True(model.money > 0);
        }

        [Fact]
        public void AFullParkingQueuesTheNextCarsThenLetsOneDriveBy()
        {
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            MarketSystem market = gameplay.MarketSystem;
            // The loop fills every free slot, and each car it creates must get one.
            int free = market.parkingController.AvailableSlotsCount;
            for (int i = 0; i < free; i++)
            {
                Assert.True(market.CreateNormalCarWithPeople(1).Model.HasParkingSlot);
            }

            // With parking full, these two cars must take queue slots 0 and 1, and the third must
            // drive by, so this test expects the queue to accept exactly two cars.
            var queued = new[] { market.CreateNormalCarWithPeople(1), market.CreateNormalCarWithPeople(1) };
            CarController passing = market.CreateNormalCarWithPeople(1);
            Assert.All(queued, car => Assert.Equal(CarMovementView.Phase.TravelingToParkingQueue, car.Model.TravelPhase));
            Assert.Equal(new[] { 0, 1 }, new[] { queued[0].Model.QueueSlotIndex, queued[1].Model.QueueSlotIndex });
            Assert.True(market.parkingController.HasCarsInQueue);
            Assert.Equal(CarMovementView.Phase.DrivingBy, passing.Model.TravelPhase);
        }

        /// <summary>The market with a video available, until a VIP car has come with its guest.</summary>
        private static PeopleVIPController AwaitVip(GameHost host, out VIPSystem vips)
        {
            // The 150-second wait in the gems test shows no VIP comes without a video, so
            // availability is set before waiting.
            IronSource.Agent.SetVideoAvailable(true);
            VIPSystem system = vips = host.SceneContainer(GameHost.MarketSceneName).Resolve<VIPSystem>();
            // The zone stops being available once a VIP car holds it, and the newest client id
            // then names that car's guest.
            Assert.True(host.WaitUntil(() => !system.IsVIPZoneAvailable, 400f), "no VIP car came");
            return system.FindPerson(system.NewestVIPClientId);
        }

        [Fact]
        public void AVipClaimPaysTheGemsTheServerDrew()
        {
            // The prize is set before the host starts so the server's draw for the guest is a
            // known 7.
            ServerPart.LocalServer.VipGemsPrize = 7;
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            string userId = host.Container.Resolve<IGameStaticModel>().LocalUserId;
            double gems = ServerPart.LocalServer.UserResource(userId, "gems");
            host.Wait(150f);   // past the first VIP's delay, with no video: no VIP
            Assert.True(host.SceneContainer(GameHost.MarketSceneName).Resolve<VIPSystem>().IsVIPZoneAvailable);
            PeopleVIPController guest = AwaitVip(host, out VIPSystem vips);
            // Half the guests pay cash (the data's cash_probability): such a guest is claimed and the next awaited.
            while (guest.GetModel().reward == PeopleModel.RewardType.Money)
            {
                int car = vips.NewestVIPCarId;
                Assert.True(host.WaitUntil(() => guest.GetModel().status == PeopleModel.eStatus.VIP_PATH, 60f));
                vips.ClaimCarReward(car);
                Assert.True(host.WaitUntil(() => vips.NewestVIPCarId != car, 600f), "no VIP came again");
                guest = vips.FindPerson(vips.NewestVIPClientId);
            }
            Assert.True(host.WaitUntil(() => guest.GetModel().rewardVIPGems == 7, 5f));
            model.money = 0;

            vips.ClaimCarReward(vips.NewestVIPCarId);
            // The gems are checked first on the server, then on the client's local player
            // resources.
            Assert.True(host.WaitUntil(() => ServerPart.LocalServer.UserResource(userId, "gems") == gems + 7, 5f));
            Assert.True(host.WaitUntil(() => host.Container.Resolve<zaltanix.corebase.user.UserModel>("localplayer").resources["gems"].Value == gems + 7, 5f), "the client's gems never came");
            host.Wait(2f);
            // Money still at 0 after two seconds shows a gem reward pays no cash.
            Assert.Equal(0, model.money);
        }
    

        [Fact]
        public void ATapOnAVipCarOffersTheVideoWhoseRewardPaysProductionTimesTheGuestsMultiplier()
        {
            // With no gems drawn, the guest that arrives gets a cash reward.
            ServerPart.LocalServer.VipGemsPrize = 0;   // the server draws no gems: the guest pays cash
            using GameHost host = Market(out GameplaySystem gameplay, out MarketModel model);
            PeopleVIPController guest = AwaitVip(host, out VIPSystem vips);
            ServerPart.LocalServer.VipGemsPrize = 5;
            // Raising the prize after arrival must not turn this guest's reward into gems.
            Assert.True(host.WaitUntil(() => guest.GetModel().reward != PeopleModel.RewardType.Gems, 5f));
            model.money = 0;
            double expected = model.TotalProductionPerSecond * guest.GetModel().rewardVIPMoneyMultiplier;

            CarVIPController car = vips.FindCar(vips.NewestVIPCarId);
            Assert.True(host.WaitUntil(() => car.View.IsParkingFinished(), 60f), "the VIP car never parked");
            // The tap goes to the car's Body child, found by path under the car view's name.
            Assert.True(host.Click(car.View.name + "/Body"));
            var popups = host.SceneContainer(GameHost.MarketSceneName).Resolve<Zaltanix.IdleMarket.UI.UISystem>().Popups;
            Assert.True(host.WaitUntil(() => popups.HasPopupVisible, 2f), "no video offered");
            // The stub agent rewards the next watched video only when this flag is set.
            IronSource.Agent.rewardNextVideo = true;
            Assert.True(host.Click("WatchVIPVideoPopupWatch"));
            Assert.True(host.WaitUntil(() => model.money > 0, 5f), "the cash never came");
            Assert.Equal(expected, model.money, 6);
        }
    }
}
