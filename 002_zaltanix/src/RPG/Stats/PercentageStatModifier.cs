/*
 * Works like the multiply modifier but takes a percentage, divided by 100 once at construction,
 * applied to the layer one enum step below or the lowest. Example: value 25 on a lower layer of 80
 * adds 20 to the target layer.
 */
using UnityEngine;

namespace Zaltanix.RPG.Stats {
	public class PercentageStatModifier : StatModifier {

		private float percentageValue;
		private EStatValueType previousValueType { get { return (EStatValueType) Mathf.Max((int) valueType - 1, 0); } }

		internal PercentageStatModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) : base(type, id, value, permanent, valueType) {
			percentageValue = (value / 100);
		}

		private float GetDeltaValue(Stat stat) {
			return (stat.GetValue(previousValueType) * percentageValue);
		}

		public override void ApplyTo(Stat stat) {
			stat.InternalSetValue(valueType, stat.GetValue(valueType) + GetDeltaValue(stat));
		}

		public override void UnApplyFrom(Stat stat) {
			stat.InternalSetValue(valueType, stat.GetValue(valueType) - GetDeltaValue(stat));
		}
	}
}
