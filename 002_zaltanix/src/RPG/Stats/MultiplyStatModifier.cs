/*
 * Adds to its target layer the value of the layer one enum step below, times the factor; at the
 * lowest step it reads its own layer. Example: lower layer 50 and factor 0.2 add 10. Removal
 * subtracts a delta recomputed at that moment.
 */
using UnityEngine;

namespace Zaltanix.RPG.Stats {
	public class MultiplyStatModifier : StatModifier {

		private EStatValueType previousValueType { get { return (EStatValueType) Mathf.Max((int) valueType - 1, 0); } }

		internal MultiplyStatModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) : base(type, id, value, permanent, valueType) {
		}

		private float GetDeltaValue(Stat stat) {
			return stat.GetValue(previousValueType) * value;
		}

		public override void ApplyTo(Stat stat) {
			stat.InternalSetValue(valueType, stat.GetValue(valueType) + GetDeltaValue(stat));
		}

		public override void UnApplyFrom(Stat stat) {
			stat.InternalSetValue(valueType, stat.GetValue(valueType) - GetDeltaValue(stat));
		}
	}
}
