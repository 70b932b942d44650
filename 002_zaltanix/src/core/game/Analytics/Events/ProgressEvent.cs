/*
 * Carries one step of game progress as an IEvent: a status, the world it belongs to, optional
 * level and phase names, and a score. Every field is readonly and set only in a constructor. The
 * constructors differ only in which of these values they fill. A string that is left out stays
 * null, and a score that is left out is 0.
 */
using Zaltanix.Core.Analytics;

namespace Zaltanix.Core.Game.Analytics.Events
{
    public class ProgressEvent : IEvent
    {
        public enum EStatus
        {
            Unknown,
            Start,
            /// <summary>
            /// Started shares Start's value, so the two compare equal and a switch cannot have
            /// separate cases for both.
            /// </summary>
            Started = Start,
            Fail,
            Completed
        }

        public readonly EStatus status;
        public readonly string world;
        public readonly string level;
        public readonly string phase;
        public readonly int score;

        /// <summary>
        /// False for a null or empty phase, which is what every constructor without a phase
        /// argument leaves.
        /// </summary>
        public bool HasPhase
        {
            get { return !string.IsNullOrEmpty(phase); }
        }

        /// <summary>
        /// Same rule for level: the two-argument constructor and the world-plus-score constructor
        /// leave it null, so this is false.
        /// </summary>
        public bool HasLevel
        {
            get { return !string.IsNullOrEmpty(level); }
        }

        public ProgressEvent(EStatus status, string world)
        {
            this.status = status;
            this.world = world;
            this.score = 0;
        }

        public ProgressEvent(EStatus status, string world, string level)
        {
            this.status = status;
            this.world = world;
            this.level = level;
            this.score = 0;
        }

        public ProgressEvent(EStatus status, string world, string level, string phase)
        {
            this.status = status;
            this.world = world;
            this.level = level;
            this.phase = phase;
            this.score = 0;
        }

        public ProgressEvent(EStatus status, string world, int score)
        {
            this.status = status;
            this.world = world;
            this.score = score;
        }

        public ProgressEvent(EStatus status, string world, string level, int score)
        {
            this.status = status;
            this.world = world;
            this.level = level;
            this.score = score;
        }

        public ProgressEvent(EStatus status, string world, string level, string phase, int score)
        {
            this.status = status;
            this.world = world;
            this.level = level;
            this.phase = phase;
            this.score = score;
        }
    }
}
