using System.Linq;
using Player;
using System.Reflection;
using Xunit;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Boosters.Bus;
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
            statics.boosters["BUS"] = new BoosterStaticModel { min_delay = 10, max_delay = 20, show_time = 5, min_value = 3, max_value = 4 };
            var bus = new BusBoosterSystem(statics, null, null, null, null, null);
            bus.Init();

            var rolls = Enumerable.Range(0, 200).Select(i => bus.CalculateRandomRewardAmount()).Distinct().OrderBy(v => v);

            Assert.Equal(new[] { 3, 4 }, rolls);
        }

        [Fact]
        public void BusBoosterOfferComesOnItsTimerWithTheMarket()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            var bus = host.SceneContainer(GameHost.MarketSceneName).Resolve<BusBoosterSystem>();
            Assert.True(host.WaitUntil(() => bus.ElapsedTimeSinceLastSpawn > 0, 5f), "the market never ticked the booster");
            // The bundle's BUS booster: the first offer after min_delay (300 s).
            Assert.Equal(300, bus.DelayBetweenBuses);
            Assert.False(bus.CanSpawnBus);
            float before = bus.ElapsedTimeSinceLastSpawn;
            host.Wait(1f);
            Assert.True(bus.ElapsedTimeSinceLastSpawn > before + 0.5f);
        }

        [Fact]
        public void VipCashProbabilityIsAPercentage()
        {
            MethodInfo select = typeof(VIPSystem).GetMethod("SelectRandomReward", BindingFlags.NonPublic | BindingFlags.Static);
            PeopleModel.RewardType Roll(float p) => (PeopleModel.RewardType)select.Invoke(null, new object[] { new MoneyVanStaticModel { cashProbability = p } });

            Assert.All(Enumerable.Range(0, 1000), i => Assert.Equal(PeopleModel.RewardType.Gems, Roll(0)));
            Assert.All(Enumerable.Range(0, 1000), i => Assert.Equal(PeopleModel.RewardType.Money, Roll(100)));
        }
    }
}
