using Player;
using Xunit;
using zaltanix.game.ui;
using Zaltanix.IdleMarket.Selection;

namespace Game.Tests
{
    public class UiTests
    {
        private static GameHost BootToMarket()
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            return host;
        }

        [Fact]
        public void SplashEnterButtonEntersTheMarket()
        {
            using GameHost host = BootToMarket();
            SplashScreen splash = host.Find<SplashScreen>();
            SelectSystem select = host.Find<SelectSystem>();
            // The boot's login gave the user its id.
            Assert.Contains("UserInfoText: ID: " + host.Container.Resolve<zaltanix.corebase.IGameStaticModel>().LocalUserId, host.ScreenTexts());

            Assert.True(host.Click("EnterButton"));
            Assert.False(splash.enterButton.gameObject.activeSelf);
            Assert.True(host.Kernel.changingMainScene);
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            Assert.Equal(GameHost.MarketSceneId, host.Kernel.previousScene.id);
            // Leaving the market ran its exit tasks: the old scene's selection is disabled.
            Assert.True(select.IsDisabled);
        }
    }
}
