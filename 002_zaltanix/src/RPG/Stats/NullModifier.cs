using Zaltanix.RPG.Stats;

namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// A stat modifier that does not change any stat value.
    /// </summary>
    internal class NullModifier : StatModifier
    {
        /// <summary>
        /// Uses StatType.NONE and a zero value so it can stand in wherever a modifier is required
        /// without changing any stat.
        /// </summary>
        internal NullModifier() : base(StatType.NONE, "null modifier", 0f, false)
        {
        }

        public override void ApplyTo(Stat stat)
        {
        }

        public override void UnApplyFrom(Stat stat)
        {
        }
    }
}
