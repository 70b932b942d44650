using System;

namespace Zaltanix.RPG.Stats
{
    /// <summary>
    /// A stat modifier that works based on percentages of a stat and rounds the result to the nearest integer.
    /// Useful for turning decimal percentages into integer values.
    /// </summary>
    public class RoundedPercentageStatModifier : StatModifier
    {
        private float percentageValue;
        /// <summary>
        /// Amount added by the last ApplyTo; UnApplyFrom subtracts exactly this, so removal undoes
        /// the rounded result even if the base stat changed since.
        /// </summary>
        private float appliedValue;
        

        /// <summary>
        /// Gets the previous value type.
        /// This is used to get the value of the stat before this modifier was applied.
        /// </summary>
        private EStatValueType previousValueType => (EStatValueType)UnityEngine.Mathf.Max((int)this.valueType - 1, 0);

        /// <summary>
        /// Creates a new instance of the <see cref="RoundedPercentageStatModifier"/> class with the specified stat type, ID, value, and optional parameters.
        /// </summary>
        /// <param name="type">Type of the modified stat. <see cref="StatType"/></param>
        /// <param name="id">ID of modifier for easier tracking</param>
        /// <param name="value">Modifier amount</param>
        /// <param name="permanent">Wheter the modifier is permanent or not. <see cref="Stat"/></param>
        /// <param name="valueType">The type of value. <see cref="EStatValueType"/> <br /> Default is EStatValueType.Modified</param>
        internal RoundedPercentageStatModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) : base(
            type, id, value, permanent, valueType)
        {
            // Stored as a fraction, so a value of 15 becomes 0.15.
            this.percentageValue = value/100.0f;
        }

        /// <summary>
        /// Applies the modifier to the stat
        /// </summary>
        /// <param name="stat">Stat to apply this modifier to</param>
        public override void ApplyTo(Stat stat)
        {
            // With a previous-layer value of 47 and 15%, 7.05 rounds to 7. Math.Round uses
            // banker's rounding, so 2.5 becomes 2, not 3.
            this.appliedValue = (float)Math.Round((double)(stat.GetValue(this.previousValueType) * this.percentageValue));
            // Adds to whatever the layer already holds, so several modifiers on the same layer
            // stack.
            stat.InternalSetValue(this.valueType, stat.GetValue(this.valueType) + this.appliedValue);
        }

        /// <summary>
        /// Removes the modifier from the stat.
        /// </summary>
        /// <param name="stat">Stat to to remove modifier from</param>
        public override void UnApplyFrom(Stat stat)
        {
            // Calling this without a prior ApplyTo subtracts zero, or the last amount applied if
            // it was already removed.
            stat.InternalSetValue(this.valueType, stat.GetValue(this.valueType) - this.appliedValue);
        }
    }
}
