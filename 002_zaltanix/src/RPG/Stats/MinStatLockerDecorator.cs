/*
 * Wraps an IStat so that Add and Multiply modifiers cannot drop its current value below a floor
 * given at construction. A modifier that would undershoot is swapped for an AddStatModifier that
 * moves current exactly onto the floor. The swap is recorded under the original modifier, so
 * DeleteModifier can remove the substitute when handed the original. All other members forward to
 * the wrapped stat unchanged.
 */
using System;
using UniRx;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace Zaltanix.RPG.Stats {
	
	public class MinStatLockerDecorator : IStat {

		IStat statBase;
		float minValue;
		float absMinValue;
		
		public StatType Type => statBase.Type;

		public MinStatLockerDecorator(IStat statToDecorate, float minValue) {
			this.statBase = statToDecorate;
			this.minValue = minValue;
			this.absMinValue = Math.Abs(minValue);
		}

		/// <summary>
		/// Maps each capped original to the substitutes applied for it; a capped original added
		/// twice collects two substitutes.
		/// </summary>
		Dictionary<StatModifier, List<StatModifier>> modifiers = new Dictionary<StatModifier, List<StatModifier>>();

		public void AddModifier(StatModifier modifier) {

			if(modifier.IsNull()) {
				statBase.AddModifier(modifier);
				return;
			}

			var modifierToApply = modifier;

			// The reducer is -(current - min), which lands current on min.
			float diffFromBaseToCurrent = statBase.GetCurrentValue() - minValue;

			if(modifier is AddStatModifier) {

				// Example: floor 0, current 30, adding -50 projects -20 < 0, so an add of -30 is
				// applied and current ends at 0. A projection equal to the floor is left alone.
				if(statBase.GetCurrentValue() + modifier.GetValue() < minValue) {

					// The substitute targets the Modified layer regardless of the original's
					// layer.
					modifierToApply = new AddStatModifier(
						modifier.type, 
						modifier.ID, 
						- diffFromBaseToCurrent, 
						modifier.IsPermanent, 
						EStatValueType.Modified
					);

					if(modifiers.ContainsKey(modifier)) {
						modifiers[modifier].Add(modifierToApply);
					}
					else {
						modifiers.Add(modifier, new List<StatModifier>() {
							modifierToApply
						});
					}

				}


			} else if(modifier is MultiplyStatModifier) {

				// With current 30 and factor -2 the projection is 30 + 30 * -2 = -30, below a
				// floor of 0, so the same -30 add replaces it.
				if(statBase.GetCurrentValue() + (statBase.GetCurrentValue() * modifier.GetValue()) < minValue) {

					modifierToApply = new AddStatModifier(
						modifier.type, 
						modifier.ID, 
						- diffFromBaseToCurrent, 
						modifier.IsPermanent, 
						EStatValueType.Modified
					);

					if(modifiers.ContainsKey(modifier)) {
						modifiers[modifier].Add(modifierToApply);
					}
					else {
						modifiers.Add(modifier, new List<StatModifier>() {
							modifierToApply
						});
					}

				}


			} 

			statBase.AddModifier(modifierToApply);

		}

		public void ClearModifiers() {
			statBase.ClearModifiers();
		}

		public void DeleteModifier(StatModifier modifier) {

			List<StatModifier> listedModifierList;

			if(modifiers.TryGetValue(modifier, out listedModifierList)) {
				for(int i = 0; i < listedModifierList.Count; i++) {
					statBase.DeleteModifier(listedModifierList[i]);
				}
				modifiers.Remove(modifier);
			}
			else {
				statBase.DeleteModifier(modifier);
			}

		}

		public float GetValue(EStatValueType valueType) {
			return statBase.GetValue(valueType);
		}

		public float GetBaseValue() {
			return statBase.GetBaseValue();
		}

		public float GetCurrentValue() {
			return statBase.GetCurrentValue();
		}

		public UniRx.IObservable<float> OnValueDecreased() {
			return statBase.OnValueDecreased();
		}

		public UniRx.IObservable<float> SubscribeOnValueChange() {
			return statBase.SubscribeOnValueChange();
		}

		public UniRx.IObservable<float> Where(Func<float, bool> predicate) {
			return statBase.Where(predicate);
		}
	}
}
