/*
 * Checks the market's boosters and the random rolls behind them in two ways. The small tests build
 * a system by hand and sample it many times: BusBoosterSystem from a hand-made static model, and
 * VIPSystem's private reward picker reached through reflection. The other tests start a full
 * GameHost and wait for the boot to enter the market. They then resolve the systems from the
 * market scene's container and drive them through frames, clicks and the message bus. Each
 * host-based test starts and disposes its own host, so they share no state.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using System.Reflection;
using Xunit;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Boosters.Bus;
using Zaltanix.IdleMarket.Boosters.Checkouts;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.Messaging;
using Zenject;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.VIP;

namespace Game.Tests
{
    /// <summary>
    /// The bus booster on the market's timer, and the random rolls it and the VIP rewards rest on: a range's both ends can come
    /// out, and a probability in percent gives that many of the hundred draws.
    /// </summary>
    public class BoostersTests
    {
        [Fact]
        public void BusRewardRollsFromMinToMaxBothIncluded()
        {
            var statics = new MarketGameStaticModel();
            // Only the BUS entry is filled in. min_value 3 and max_value 4 give just two possible
            // amounts, so 200 draws leave little chance of missing either end if both can come
            // out.
            statics.boosters["BUS"] = new BoosterStaticModel { min_delay = 10, max_delay = 20, show_time = 5, min_value = 3, max_value = 4 };
            // The five other dependencies are passed as null, so the test relies on Init and the
            // reward roll touching none of them.
            var bus = new BusBoosterSystem(statics, null, null, null, null, null);
            bus.Init();

            // Distinct then OrderBy reduce the 200 draws to the sorted set of values seen. The
            // assertion fails if either end is never drawn or if any value outside 3..4 appears.
            var rolls = Enumerable.Range(0, 200).Select(i => bus.CalculateRandomRewardAmount()).Distinct().OrderBy(v => v);

            Assert.Equal(new[] { 3, 4 }, rolls);
        }

        [Fact]
        public void BusBoosterOfferComesOnItsTimerWithTheMarket()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            var bus = host.SceneContainer(GameHost.MarketSceneName).Resolve<BusBoosterSystem>();
            // A positive elapsed time shows that the running market is updating this instance,
            // which is resolved from the market scene's container.
            Assert.True(host.WaitUntil(() => bus.ElapsedTimeSinceLastSpawn > 0, 5f), "the market never ticked the booster");
            // The bundle's BUS booster: the first offer after min_delay (300 s).
            Assert.Equal(300, bus.DelayBetweenBuses);
            // Just after entering the market the elapsed time is far below the 300 s delay, so no
            // bus may spawn yet.
            Assert.False(bus.CanSpawnBus);
            float before = bus.ElapsedTimeSinceLastSpawn;
            host.Wait(1f);
            // One second of host time must add more than half a second to the timer, which leaves
            // slack for frame stepping.
            Assert.True(bus.ElapsedTimeSinceLastSpawn > before + 0.5f);
        }

        [Fact]
        public void VipCashProbabilityIsAPercentage()
        {
            // The method is private and static, so it is reached by reflection. If its name or
            // binding changes, GetMethod returns null and Invoke throws.
            MethodInfo select = typeof(VIPSystem).GetMethod("SelectRandomReward", BindingFlags.NonPublic | BindingFlags.Static);
            // Roll builds a MoneyVanStaticModel with only cashProbability set and invokes the
            // static method with no instance.
            PeopleModel.RewardType Roll(float p) => (PeopleModel.RewardType)select.Invoke(null, new object[] { new MoneyVanStaticModel { cashProbability = p } });

            // 0 and 100 are the only percentages whose outcome is fixed: none of the hundred draws
            // give money at 0, and all of them do at 100. So each of 1000 rolls must come out the
            // same.
            Assert.All(Enumerable.Range(0, 1000), i => Assert.Equal(PeopleModel.RewardType.Gems, Roll(0)));
            Assert.All(Enumerable.Range(0, 1000), i => Assert.Equal(PeopleModel.RewardType.Money, Roll(100)));
        }

        [Fact]
        public void BusBoosterOfferAcceptedWithAVideoBringsABusOfShoppers()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            DiContainer scene = host.SceneContainer(GameHost.MarketSceneName);
            var bus = scene.Resolve<BusBoosterSystem>();
            var people = scene.Resolve<PeopleSystem>();
            var events = new List<IMessageBusEvent>();
            // Both subscriptions go on the project container's bus before the offer is taken, so
            // the two booster events land in one list in the order they were sent.
            host.Container.Resolve<IMessageBus>().Subscribe<BoosterStartedEvent>(e => events.Add(e));
            host.Container.Resolve<IMessageBus>().Subscribe<BoosterFinishedEvent>(e => events.Add(e));

            // The offer opens on its timer (the bundle's min_delay, 300 s) and shows the button;
            // the player waits for it without a touch, past the device's inactivity limit.
            host.KernelSettings.maxInactivityDuration = 1000;
            // 310 host seconds give the 300 s timer a 10 s margin.
            Assert.True(host.WaitUntil(() => bus.IsBoosterAvailable, 310f), "the bus offer never came");
            IronSource.Agent.SetVideoAvailable(true);
            // The ad agent is told that a video is available and that the next one grants its
            // reward, so the popup's watch button completes with a reward.
            IronSource.Agent.rewardNextVideo = true;
            host.Click("BusBoosterButton");
            // Half a second of frames lets the popup open after the button click.
            host.Wait(0.5f);
            Assert.True(host.Find<WatchVideoForBoosterPopup>().IsVisible);
            host.Click("WatchVideoForBoosterPopupWatch");
            // These are checked right after the watch click with no wait in between, so the
            // booster starts within the click itself.
            Assert.True(bus.IsBoosterActive);
            Assert.False(bus.IsBoosterAvailable);

            // Its shoppers step off with twice the waiting patience; the bus then leaves.
            var shoppers = new HashSet<int>();
            // On every frame until the bus leaves, ids 0..1999 are scanned and anyone whose model
            // carries extra waiting time is recorded. The set keeps each shopper once, however
            // many frames see them.
            Assert.True(host.WaitUntil(() =>
            {
                for (int id = 0; id < 2000; id++)
                {
                    PeopleController man = people.GetControllerFor(id);
                    if (man != null && man.GetModel().extraTimeForNextWaitInZone > 0) shoppers.Add(id);
                }
                // The wait ends when the booster is no longer active, and fails after 60 s.
                return !bus.IsBoosterActive;
            }, 60f), "the bus never left");
            Assert.InRange(shoppers.Count, 5, 10);   // the bundle's min_value..max_value
            // Exactly one started event and then one finished event.
            Assert.Equal(new[] { typeof(BoosterStartedEvent), typeof(BoosterFinishedEvent) }, events.Select(e => e.GetType()));
        }

        [Fact]
        public void CheckoutsBoosterBoostsTheDesksOnceAQueueGrowsPastThree()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            DiContainer scene = host.SceneContainer(GameHost.MarketSceneName);
            var booster = scene.Resolve<CheckoutsBoosterSystem>();
            MarketSystem market = scene.Resolve<MarketSystem>();
            // The desk's model is the CHECKOUT1 zone of the market model, and its IsBoosted flag
            // is what the assertions read.
            GeneratorModel desk = market.GetModel().zones["CHECKOUT1"];
            // The player watches for longer than the device's inactivity limit without a touch.
            host.KernelSettings.maxInactivityDuration = 1000;
            // This lets the boost delay pass by over a second while no queue has been filled, so
            // the booster has had its chance to fire on short queues.
            Assert.True(host.WaitUntil(() => booster.ElapsedTimeSinceLastBoost > booster.DelayBetweenBoosts + 1, 320f));
            Assert.False(desk.IsBoosted);   // short queues: no boost

            var checkout = (CheckoutController)market.FindController("CHECKOUT1");
            while (desk.queueCheckout.Count < 4) checkout.Place(scene.Resolve<PeopleSystem>().CreateNormalClient());
            host.Wait(0.1f);
            Assert.True(desk.IsBoosted);
            // A tenth of a second later the desk is boosted and the booster's timer has restarted,
            // showing the boost fired just now.
            Assert.True(booster.ElapsedTimeSinceLastBoost < 1f);
        }
    }
}
