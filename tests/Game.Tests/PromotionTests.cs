/*
 * Checks the market's side services after a boot. One-time analytics progress is checked through
 * the PlayerPrefs keys it leaves. Local notifications are scheduled on pause and cancelled on
 * resume. The cross-promotion widgets report impressions and clicks to the local server. Market
 * runs the boot-then-model wait, and Sent builds the PlayerPrefs key a path's Start event leaves.
 */
using System.Collections.Generic;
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
            // The local g exists because a lambda cannot capture an out parameter.
            GameplaySystem g = gameplay = host.Find<GameplaySystem>();
            Assert.True(host.WaitUntil(() => g.GetMarketModel() != null, 5f));
            return host;
        }

        private static string Sent(string path)
        {
            // For example, "MARKET_0/FRUIT" gives "ONE_TIME_ANALYTICS/MARKET_0/FRUIT/Start".
            return "ONE_TIME_ANALYTICS/" + path + "/" + ProgressEvent.EStatus.Start;
        }

        [Fact]
        public void TheBootTracksTheLaunchAndTheMarketSendsItsProgressOnce()
        {
            using GameHost host = Market(out GameplaySystem gameplay);
            // Single requires exactly one launch-tracking task under the kernel, inactive objects
            // included.
            Assert.True(host.Kernel.GetComponentsInChildren<Zaltanix.Core.Analytics.TaskTrackAppLaunch>(true).Single().completed);
            // A new game starts the first market; building a shop starts it and its first product.
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("MARKET_0")));
            // The fruit key is absent before the shop is built, so its value below comes from this
            // build.
            Assert.False(PlayerPrefs.HasKey(Sent("FRUIT")));
            gameplay.GetMarketModel().money = 1e6;
            // One build writes three keys: the shop alone, the shop under its market, and its
            // first product under both.
            Assert.True(gameplay.MarketSystem.LevelUpGenerator("FRUIT"));
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("FRUIT")));
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("MARKET_0/FRUIT")));
            Assert.Equal(1, PlayerPrefs.GetInt(Sent("MARKET_0/FRUIT/PRODUCT_0")));
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesTheMarketsNotificationsAndComingBackCancelsThem()
        {
            using GameHost host = Market(out _);
            // Clearing first means only this pause's scheduling is counted.
            LocalNotificationService.CancelAll();
            Application.SendPause(true);
            // Exactly one notification, titled with the game settings' app name.
            ScheduledNotification manager = Assert.Single(LocalNotificationService.Scheduled);
            Assert.Equal(host.Container.Resolve<zaltanix.corebase.GameSettings>().APP_NAME, manager.title);
            Application.SendPause(false);
            Assert.Empty(LocalNotificationService.Scheduled);
        }
    
        [Fact]
        public void ThePromotedGamesWidgetRegistersItsImpressionAndItsClickWithTheServer()
        {
            var server = ServerPart.LocalServer;
            // The campaign's counters are removed before the boot so the later checks for exactly
            // 1 count only this test.
            server.Impressions.Remove("SUPERMARKET_2");
            server.Clicks.Remove("SUPERMARKET_2");
            using GameHost host = Market(out _);
            host.Wait(0.1f);
            // The new player's one campaign fills the first widget, which plays its video.
            var widgets = host.Find<Zaltanix.Zensabex.ZensabexWidgetsController>().widgets;
            Assert.True(widgets[0].gameObject.activeSelf && widgets[0].IsShowingVideo && widgets[0].HasRequiredVisuals);
            // With one campaign, the second widget stays inactive.
            Assert.False(widgets[1].gameObject.activeSelf);
            Assert.True(host.WaitUntil(() => server.Impressions.GetValueOrDefault("SUPERMARKET_2") == 1, 5f), "no impression");

            // One click must reach the server once and open the campaign's store link.
            Assert.True(host.Click("ZensabexWidget0Button"));
            Assert.True(host.WaitUntil(() => server.Clicks.GetValueOrDefault("SUPERMARKET_2") == 1, 5f), "no click");
            Assert.Contains("market://details?id=supermarket2", Application.openedUrls);
        }
    }
}
