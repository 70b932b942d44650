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
        public void SplashRefreshPressesEnterAfterItsWaitAndShowsLoginErrors()
        {
            GameHost started = GameHost.Start();
            // Right after the boot the splash's wait runs and its enter button is still there.
            Assert.True(started.WaitUntil(() => started.Kernel.tasks.bootCompleted, 30f));
            Assert.True(started.Find<SplashScreen>().enterButton.gameObject.activeSelf);
            Assert.True(started.WaitUntil(() => started.MarketEntered, 30f));
            using GameHost host = started;
            SplashScreen splash = host.Find<SplashScreen>();
            SelectSystem select = host.Find<SelectSystem>();
            // The boot's login gave the user its id.
            Assert.Contains("UserInfoText: ID: " + host.Container.Resolve<zaltanix.corebase.IGameStaticModel>().LocalUserId, host.ScreenTexts());
            // The splash's refresh pressed its enter button, which took the game from the boot scene.
            Assert.False(splash.enterButton.gameObject.activeSelf);
            Assert.Equal(GameHost.BootSceneId, host.Kernel.previousScene.id);

            host.Container.Resolve<Zaltanix.Kernel.IMessageBusGlobalSubscriber>().Notify(new zaltanix.kernel.LoginErrorEvent(0, 4));
            Assert.Contains("ErrorText: Connection error. Please try again.", host.ScreenTexts());

            // Leaving the market runs its exit tasks: the old scene's selection is disabled.
            host.Kernel.RestartScene();
            Assert.True(host.WaitUntil(() => host.MarketEntered && host.Kernel.previousScene.id == GameHost.MarketSceneId, 30f));
            Assert.True(select.IsDisabled);
        }
    }
}
