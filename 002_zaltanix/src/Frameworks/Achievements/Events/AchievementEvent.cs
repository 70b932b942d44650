/*
 * Defines the messages that achievement systems publish on the message bus. A shared base carries
 * the game-side id and the platform-side native id, with one event for progress reports and one
 * for unlocks.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Frameworks.Achievements.Events
{
    public abstract class AchievementEvent : IMessageBusEvent
    {
        public string Id { get; private set; }

        public string NativeId { get; private set; }

        protected AchievementEvent(string id, string nativeId)
        {
            this.Id = id;
            this.NativeId = nativeId;
        }
    }

    public class AchievementProgressUpdatedEvent : AchievementEvent
    {
        /// <summary>
        /// This is the same integer the caller passed to AddProgress and reported to the platform.
        /// </summary>
        public int ProgressDelta { get; private set; }

        public AchievementProgressUpdatedEvent(string id, string nativeId, int progressDelta) : base(id, nativeId)
        {
            this.ProgressDelta = progressDelta;
        }
    }

    public class AchievementUnlockedEvent : AchievementEvent
    {
        public AchievementUnlockedEvent(string id, string nativeId) : base(id, nativeId)
        {
        }
    }
}
