/*
 * Adds a share of a source stat to target stats and later removes exactly what it added.
 */
using System.Collections.Generic;
using Zaltanix.RPG.Stats;

namespace Zaltanix.RPG.Stats.Linking
{
    public class RatioBasedLinker : StatLinker
    {
        private float ratio;

        private readonly Dictionary<Stat, int> appliedValues = new Dictionary<Stat, int>();

        /// <summary>
        /// Read from the source stat at call time; the amount applied to each stat is remembered
        /// so removal subtracts the same amount.
        /// </summary>
        private int Value => (int)(this.Stat.GetValue(this.valueType) * this.ratio);


        public RatioBasedLinker(IStat stat, float ratio, EStatValueType valueType = EStatValueType.Modified) :
            base(stat, valueType)
        {
            this.ratio = ratio;
        }

        public override void ApplyTo(Stat statToApply)
        {
            // The int cast truncates toward zero: a source value of 57 with ratio 0.1 gives 5.7,
            // which is applied as 5.
            int value = this.Value;
            // Applying to the same stat twice overwrites the record, so a later removal subtracts
            // only the latest amount.
            this.appliedValues[statToApply] = value;
            statToApply.InternalSetValue(this.valueType, statToApply.GetValue(this.valueType) + value);
        }

        public override void UnApplyFrom(Stat statToApply)
        {
            if (this.appliedValues.TryGetValue(statToApply, out int value))
                this.appliedValues.Remove(statToApply);
            else
                value = this.Value;
            statToApply.InternalSetValue(this.valueType, statToApply.GetValue(this.valueType) - value);
        }
    }
}
