using System.Linq;
using LocalNotifications;
using Player;
using UnityEngine;
using Xunit;
using Zaltanix.Core.Game.Analytics.Events;
using Zaltanix.IdleMarket;

namespace Game.Tests
{
    /// <summary>The market's analytics, local notifications and cross-promotion, as the Player runs them.</summary>
    public class PromotionTests
    {
        private static GameHost Market(out GameplaySystem gameplay)
        {
            GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            GameplaySystem g = gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => g.GetMarketModel() != null, 5f));
            return host;
        }

        private static string Sent(string path)
        {
            return "ONE_TIME_ANALYTICS/" + path + "/" + ProgressEvent.EStatus.Start;
        }

        [Fact]
        public void TheBootTracksTheLaunchAndTheMarketSendsItsProgressOnce()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            Assert.True(host.Kernel.GetComponentsInChildren<Zaltanix.Core.Analytics.TaskTrackAppLaunch>(true).Single().completed);
            // A new game starts the first market; building a shop starts it and its first product.
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("MARKET_0")));
            Assert.False(PlayerPrefs.HasKey(Sent("FRUIT")));
            gameplay.GetMarketModel().money = 1e6;
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("FRUIT")));
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("MARKET_0/FRUIT")));
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("MARKET_0/FRUIT/PRODUCT_0")));
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesTheMarketsNotificationsAndComingBackCancelsThem()
        {
            using GameHost host = Market(out _);
            LocalNotificationService.CancelAll();
            Application.SendPause(true);
            ScheduledNotification manager = Assert.Single(LocalNotificationService.Scheduled);
            Assert.Equal(host.Container.Resolve<zaltanix.corebase.GameSettings>().APP_NAME, manager.title);
            Application.SendPause(false);
            Assert.Empty(LocalNotificationService.Scheduled);
        }
    }
}
