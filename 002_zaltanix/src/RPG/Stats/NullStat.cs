/*
 * Stands in for a missing stat: type NONE, every read returns 0, modifier calls do nothing, and
 * each observable is empty, so subscribers only get completion. StatsCollection hands out the
 * shared Stat.NullStat for unknown types.
 */
using UniRx;
using System;

namespace Zaltanix.RPG.Stats {

	public class NullStat : IStat {

		public StatType Type { get { return StatType.NONE; } }

		internal NullStat() { }

		public float GetValue(EStatValueType valueType) {
			return 0;
		}

		public float GetBaseValue() {
			return 0;
		}

		public float GetCurrentValue() {
			return 0;
		}

		public void AddModifier(StatModifier modifier) { }

		public void DeleteModifier(StatModifier modifier) { }

		public void ClearModifiers() { }

        public UniRx.IObservable<float> OnValueDecreased() {
			return Observable.Empty<float>();
        }

		public UniRx.IObservable<float> SubscribeOnValueChange() {
 			return Observable.Empty<float>();
		}

        public UniRx.IObservable<float> Where(Func<float, bool> predicate) {
			return Observable.Empty<float>();
		}


	}
}
