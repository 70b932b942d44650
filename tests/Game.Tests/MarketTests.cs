using Player;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Market;

namespace Game.Tests
{
    /// <summary>The market as the Player's market scene runs it (GameplaySystem, MarketSystem).</summary>
    public class MarketTests
    {
        private static GameHost Market(out GameplaySystem gameplay)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            gameplay = host.Find<GameplaySystem>();
            GameplaySystem g = gameplay;
            Assert.True(host.WaitUntil(() => g.GetMarketModel() != null, 5f), "the market never started");
            return host;
        }

        [Fact]
        public void NewGameBuildsTheMarketFromTheStaticDataAndTicks()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            MarketModel model = gameplay.GetMarketModel();
            Assert.Equal(-1, model.timestamp);
            Assert.Contains("PARKING", model.zones.Keys);
            Assert.Contains("CHECKOUT1", model.zones.Keys);
            Assert.Equal(model.zones.Count, model.generatorControllers.Count);
            // With no shop built the market of level 1 is loaded (MarketView.RefreshVisuals asked
            // for level 0, which has no market model).
            Assert.NotNull(gameplay.MarketSystem.View.GeneralManager);
            float before = model.elapsedTime;
            host.Wait(2f);
            Assert.True(model.elapsedTime > before + 1.5f);
        }
    }
}
