using Zaltanix.RPG.Stats;

namespace Zaltanix.RPG.Stats.Linking
{
    /// <summary>
    /// Adds ratio times the source stat's value to another stat, truncated toward zero.
    /// </summary>
    public class RatioBasedLinker : StatLinker
    {
        private float ratio;

        /// <summary>
        /// Read from the source stat at call time, so if the source changes between apply and
        /// unapply, removal subtracts a different amount.
        /// </summary>
        private int Value => (int)(this.Stat.GetValue(this.valueType) * this.ratio);


        public RatioBasedLinker(IStat stat, float ratio, EStatValueType valueType = EStatValueType.Modified) :
            base(stat, valueType)
        {
            this.ratio = ratio;
        }

        public override void ApplyTo(Stat statToApply)
        {
            statToApply.InternalSetValue(this.valueType, statToApply.GetValue(this.valueType) + this.Value);
        }

        public override void UnApplyFrom(Stat statToApply)
        {
            statToApply.InternalSetValue(this.valueType, statToApply.GetValue(this.valueType) - this.Value);
        }
    }
}
