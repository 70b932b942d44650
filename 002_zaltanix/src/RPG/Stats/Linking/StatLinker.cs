/*
 * Base for linkers that tie target stats to a source stat; it holds the source and the value type
 * that subclasses read and write.
 */
namespace Zaltanix.RPG.Stats.Linking
{
    public abstract class StatLinker
    {
        public IStat Stat { get; private set; }
        public EStatValueType valueType { get; private set; }

        public StatLinker(IStat stat, EStatValueType valueType = EStatValueType.Modified)
        {
            this.Stat = stat;
            this.valueType = valueType;
        }

        public abstract void ApplyTo(Stat statToApply);
        public abstract void UnApplyFrom(Stat statToApply);
    }
}
