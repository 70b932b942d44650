using Xunit;
using Zaltanix.IdleMarket.Model;
using zaltanix.corebase;
using Player;

namespace Game.Tests
{
    public class LeftoversTests
    {
        /// <summary>The project's data installer runs in the project context: the untagged player
        /// model lookups are the "localplayer" instance the boot filled.</summary>
        [Fact]
        public void DataInstallerBindsTheUntaggedDynamicModelToTheLocalPlayerOne()
        {
            using GameHost host = GameHost.Start();
            var local = host.Container.ResolveId<MarketGameDynamicModel>("localplayer");
            Assert.Same(local, host.Container.Resolve<MarketGameDynamicModel>());
            Assert.Same(local, host.Container.Resolve<IGameDynamicModel>());
            Assert.Same(local, host.Container.ResolveId<IGameDynamicModel>("localplayer"));
        }
    }
}
