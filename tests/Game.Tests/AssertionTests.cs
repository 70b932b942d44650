using DoozyUI;
using Player;
using Xunit;
using Zaltanix.Server.Engine.Events;

namespace Game.Tests
{
    /// <summary>
    /// Assertions (job 56) and the web call events handler (job 4) as the Player joins them.
    /// </summary>
    public class AssertionTests
    {
        [Fact]
        public void ALoggedExceptionShowsTheErrorNotificationOnlyWhileTheGameLives()
        {
            using (GameHost host = GameHost.Start())
            {
                Assert.True(host.WaitUntil(() => host.Kernel.tasks.bootCompleted, 30f));
                int before = UIManager.notifications.Count;
                UnityEngine.Debug.LogException(new System.InvalidOperationException("boom"));
                Assert.Equal(before + 1, UIManager.notifications.Count);
                Assert.Equal(new[] { "ErrorNotification", "Error" }, UIManager.notifications[^1][..2]);
                // Stretched over its container.
                var shown = host.Find<UINotification>().GetComponent<UnityEngine.RectTransform>();
                Assert.Equal(UnityEngine.Vector2.one, shown.anchorMax);
            }
            // The host disposed the system: its log hook no longer answers.
            int after = UIManager.notifications.Count;
            UnityEngine.Debug.LogException(new System.InvalidOperationException("late"));
            Assert.Equal(after, UIManager.notifications.Count);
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
