/*
 * Enum-like set of named stat kinds built on EnumBaseType; kinds are created by name and the
 * default is NONE.
 */
using Zaltanix.Lang;

namespace Zaltanix.RPG.Stats {
	public class StatType : EnumBaseType {

		public static readonly StatType NONE = new StatType("NONE");
		public static readonly StatType HP = new StatType("HP");
		public static readonly StatType MAX_HP = new StatType("MAX_HP");

		public StatType(string name) : base(name) {

		}

		public override EnumBaseType GetDefaultValue() {
			return NONE;
		}
	}
}
