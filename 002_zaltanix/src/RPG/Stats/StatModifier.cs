/*
 * Base for modifiers that change one layer of a Stat, carrying the targeted stat type, an ID, a
 * raw value, the layer written and whether Stat skips keeping it in a list.
 */
namespace Zaltanix.RPG.Stats {
	public abstract class StatModifier {

		public StatType type { get; private set; }
		public string ID { get; private set; }
		protected float value;
		public EStatValueType valueType { get; private set; }
		public bool IsPermanent { get; private set; }

		internal StatModifier(StatType type, string id, float value, bool permanent, EStatValueType valueType = EStatValueType.Modified) {
			this.type = type;
			this.value = value;
			this.ID = id;
			this.valueType = valueType;
			IsPermanent = permanent;
		}

		public abstract void ApplyTo(Stat stat);
		public abstract void UnApplyFrom(Stat stat);

		public float GetValue() {
			return value;
		}

		/// <summary>
		/// Shared instance that Parse returns when text is not a number.
		/// </summary>
		public static StatModifier NullModifier = new NullModifier();
	}
}
