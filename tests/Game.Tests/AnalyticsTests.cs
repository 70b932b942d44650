/*
 * Boots a game host and checks that its analytics provider accepts a milestone event once, refuses
 * it a second time and still passes a design event; a second test checks resource id validity
 * without a host.
 */
using Player;
using Xunit;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Analytics.Events;

namespace Game.Tests
{
    public class AnalyticsTests
    {
        [Fact]
        public void BootedAnalyticsSendAMilestoneOnlyOnce()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f));
            var analytics = host.Container.Resolve<IAnalyticsProvider>();
            Assert.IsType<AnalyticsController>(analytics);
            var milestone = new MilestoneEvent("DAY", new[] { "Retention" }, 3);
            Assert.True(analytics.SendEvent(milestone));
            Assert.False(analytics.SendEvent(milestone));
            Assert.True(analytics.SendEvent(new DesignEvent("Open", null, new[] { "Shop" })));
        }

        [Fact]
        public void AResourceIdWithOtherCharactersThanLettersIsNotValid()
        {
            Assert.True(GameAnalyticsProvider.IsValidResourceId("Gold"));
            // Spaces and a digit make this id fail, where Gold alone passes.
            Assert.False(GameAnalyticsProvider.IsValidResourceId("Gold Coins 2"));
        }
    }
}
