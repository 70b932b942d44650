using System;

namespace Zaltanix.RPG.Stats {
	/// <summary>
	/// A stat with its layered values and modifiers (Stat, NullStat and the locker decorators).
	/// </summary>
	public interface IStat {
		StatType Type { get; }

		float GetValue(EStatValueType valueType);
		float GetBaseValue();
		float GetCurrentValue();

		void AddModifier(StatModifier modifier);
		void DeleteModifier(StatModifier modifier);
		void ClearModifiers();

		UniRx.IObservable<float> OnValueDecreased();
		UniRx.IObservable<float> SubscribeOnValueChange();
		UniRx.IObservable<float> Where(Func<float, bool> predicate);
	}
}
