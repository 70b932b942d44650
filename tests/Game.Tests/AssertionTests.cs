/*
 * Checks how assertions and call events reach the player under a GameHost. A logged exception must
 * add an error notification only until the host is disposed. A refused server call must send one
 * ASSERTION_FAILED error event, which the test catches by swapping the assertion system's private
 * analytics provider for a recording wrapper through reflection. The boot must leave all four call
 * event types handled on the global message bus.
 */
using DoozyUI;
using Player;
using Xunit;
using Zaltanix.Server.Engine.Events;

namespace Game.Tests
{
    /// <summary>
    /// Assertions and the web call events handler as the Player joins them.
    /// </summary>
    public class AssertionTests
    {
        [Fact]
        public void ALoggedExceptionShowsTheErrorNotificationOnlyWhileTheGameLives()
        {
            using (GameHost host = GameHost.Start())
            {
                Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f));
                // The notification list is static and outlives each host, so counts are compared
                // to this starting value rather than to zero.
                int before = UIManager.notifications.Count;
                UnityEngine.Debug.LogException(new System.InvalidOperationException("boom"));
                Assert.Equal(before + 1, UIManager.notifications.Count);
                // Only the first two items of the newest entry are compared.
                Assert.Equal(new[] { "ErrorNotification", "Error" }, UIManager.notifications[^1][..2]);
                // Stretched over its container.
                var shown = host.Find<UINotification>().GetComponent<UnityEngine.RectTransform>();
                // An anchorMax of (1,1) pins the top-right anchor to the container's corner.
                Assert.Equal(UnityEngine.Vector2.one, shown.anchorMax);
            }
            // The host disposed the system: its log hook no longer answers.
            int after = UIManager.notifications.Count;
            UnityEngine.Debug.LogException(new System.InvalidOperationException("late"));
            // An unchanged count shows the late exception raised no notification.
            Assert.Equal(after, UIManager.notifications.Count);
        }

        /// <summary>Records the events sent, then hands them on.</summary>
        private class RecordingAnalytics : Zaltanix.Core.Analytics.IAnalyticsProvider
        {
            /// <summary>
            /// Must be set before any SendEvent, which forwards to it.
            /// </summary>
            public Zaltanix.Core.Analytics.IAnalyticsProvider Next;
            public readonly System.Collections.Generic.List<Zaltanix.Core.Analytics.IEvent> Sent = new System.Collections.Generic.List<Zaltanix.Core.Analytics.IEvent>();
            public void Initialize() { }
            public void SetUserId(string userId) { }
            public void SetCurrencyCode(string currencyCode) { }
            public void Pause() { }
            public void Resume() { }
            /// <summary>
            /// Records first, then returns the wrapped provider's result so the assertion system
            /// sees its usual answer.
            /// </summary>
            public bool SendEvent(Zaltanix.Core.Analytics.IEvent e) { Sent.Add(e); return Next.SendEvent(e); }
        }

        [Fact]
        public void AFailedAssertionSendsItsAnalyticsEvent()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f));
            var assertions = host.Container.Resolve<Zaltanix.Frameworks.Assertion.Systems.IAssertionSystem>();
            var field = assertions.GetType().GetField("_analyticsProvider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            var analytics = new RecordingAnalytics { Next = (Zaltanix.Core.Analytics.IAnalyticsProvider)field.GetValue(assertions) };
            // The wrapper keeps the old provider as Next, so events are still delivered after
            // being recorded.
            field.SetValue(assertions, analytics);

            // A call the server refuses: the call events handler asserts that it succeeded.
            var market = host.Find<Zaltanix.IdleMarket.GameplaySystem>();
            // Enough money lets the FRUIT generator level up before the shop cards are rebuilt.
            market.GetMarketModel().money = 1e6;
            Assert.True(market.MarketSystem.LevelUpGenerator("FRUIT"));
            host.Find<ShopPart.ShopScreen>().RefreshCards();
            Assert.True(host.Click("EpicResearch_SHOP_SPEED_FRUIT_upgradeButton"));
            // The server's refusal arrives later, so the test polls for up to five seconds.
            Assert.True(host.WaitUntil(() => analytics.Sent.Count > 0, 5f), "no assertion event was sent");
            // Assert.Single fails unless exactly one event was recorded.
            var sent = Assert.IsType<Zaltanix.Core.Analytics.ErrorEvent>(Assert.Single(analytics.Sent));
            Assert.Equal("ASSERTION_FAILED", sent.Name);
            Assert.Contains("Server call /InApp/LevelUpPremium failed", sent.Message);
        }

        [Fact]
        public void TheBootsCallEventsReachTheAnalyticsHandler()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f));
            var bus = host.Container.Resolve<Zaltanix.Kernel.GlobalMessageBus>();
            // The bus drops a handler that throws: after the login's started and success events
            // the handler still listens to every call event.
            Assert.True(bus.Contains<CallStartedEvent>() && bus.Contains<CallSuccessEvent>());
            Assert.True(bus.Contains<CallServerErrorEvent>() && bus.Contains<CallClientErrorEvent>());
        }
    }
}
