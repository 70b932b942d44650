namespace Zaltanix.RPG.Stats {
	/// <summary>
	/// The layers of a stat, lowest first. The order is used arithmetically: a layer's previous
	/// layer is (value - 1), clamped at Character.
	/// </summary>
	public enum EStatValueType {
		Character = 0,
		Equipped = 1,
		Modified = 2
	}
}
