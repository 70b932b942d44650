using Player;
using Xunit;
using Xunit.Abstractions;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Parking.MoneyVans;
namespace Game.Tests
{
    public class DbgTests
    {
        private readonly ITestOutputHelper _o; public DbgTests(ITestOutputHelper o) { _o = o; }
        [Fact]
        public void Dbg()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            var g = host.Find<GameplaySystem>();
            host.Wait(1f);
            var c = host.SceneContainer(GameHost.MarketSceneName);
            var ts = c.Resolve<Zaltanix.IdleMarket.Tutorial.TutorialSystem>();
            var v = c.Resolve<MoneyVanSystem>();
            var f = typeof(MoneyVanSystem).GetField("_timeRemainingForVan", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
            var p = typeof(MoneyVanSystem).GetField("_vansPool", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
            _o.WriteLine("tut " + ts.IsCompleted(Zaltanix.IdleMarket.Tutorial.ETutorial.MoneyVans) + " t " + f.GetValue(v) + " pool " + ((System.Array)p.GetValue(v)).Length + " time " + UnityEngine.Time.time);
            host.Wait(50f);
            _o.WriteLine("t " + f.GetValue(v) + " time " + UnityEngine.Time.time);
        }
    }
}
