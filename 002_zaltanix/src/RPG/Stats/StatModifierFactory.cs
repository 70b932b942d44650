/*
 * Builds StatModifier instances from explicit arguments or short text codes; the subtractive
 * variants are the additive and multiplicative ones with the value negated.
 */
namespace Zaltanix.RPG.Stats {
	public class StatModifierFactory {

		public StatModifier CreateAddModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) {
			return new AddStatModifier(type, id, value, permanent, valueType);
		}

		public StatModifier CreateMultModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) {
			return new MultiplyStatModifier(type, id, value, permanent, valueType);
		}

		public StatModifier CreateSubModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) {
			return new AddStatModifier(type, id, -value, permanent, valueType);
		}

		public StatModifier CreateSubMultModifier(StatType type, string id, float value, bool permanent = false, EStatValueType valueType = EStatValueType.Modified) {
			// A factor of 0.3 becomes -0.3, so the modifier removes 30% of the lower layer.
			return new MultiplyStatModifier(type, id, -value, permanent, valueType);
		}

		/// <summary>
		/// A leading "%" gives a percentage modifier, rounded when round is set, a leading "*" a
		/// multiply modifier, and anything else an add modifier; every parsed modifier has an empty
		/// ID. Examples: "%25" adds 25% of the lower layer, "*0.5" half of it, "-10" adds -10. Text
		/// that does not parse after the prefix yields StatModifier.NullModifier rather than
		/// throwing.
		/// </summary>
		public StatModifier Parse(string v, StatType type, bool permanent, bool round = false, EStatValueType valueType = EStatValueType.Modified) {
			
			v = v.ToLower();

			var value = "";
			var type2 = "";

			if(v.StartsWith("%")) {
				type2 = "%";
				value = v.Substring(1);
			}
			else if(v.StartsWith("*")) {
				type2 = "*";
				value = v.Substring(1);
			}
			else {
				value = v;
			}

			float floatValue;

			if(float.TryParse(value, out floatValue)) {

				if(type2.Equals("%") && !round) {
					return new PercentageStatModifier(type, "", floatValue, permanent, valueType);
				}
				else if (type2.Equals("%") && round) {
					return new RoundedPercentageStatModifier(type, "", floatValue, permanent, valueType);
				}
				else if (type2.Equals("*")) {
					return new MultiplyStatModifier(type, "", floatValue, permanent, valueType);
				}
				else return new AddStatModifier(type, "", floatValue, permanent, valueType);

			}else
				return StatModifier.NullModifier;
		}

	}
}
