/*
 * Wraps an IStat so that Add and Multiply modifiers cannot push its current value above its base
 * value. A modifier that would overshoot is swapped for an AddStatModifier worth exactly base
 * minus current. The swap is recorded under the original, so DeleteModifier handed the original
 * removes the substitute instead. Every other member forwards to the wrapped stat.
 */
using System;
using UniRx;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace Zaltanix.RPG.Stats {
	
	public class MaxStatLockerDecorator : IStat {

		IStat statBase;
		
		public StatType Type => statBase.Type;

		public MaxStatLockerDecorator(IStat statToDecorate) {
			this.statBase = statToDecorate;
		}

		/// <summary>
		/// Maps each capped original to the substitutes applied for it; adding the same original
		/// twice while capped appends a second substitute to its list.
		/// </summary>
		Dictionary<StatModifier, List<StatModifier>> modifiers = new Dictionary<StatModifier, List<StatModifier>>();

		public void AddModifier(StatModifier modifier) {

			if(modifier.IsNull()) {
				statBase.AddModifier(modifier);
				return;
			}

			var modifierToApply = modifier;

			if(modifier is AddStatModifier) {

				// Example: base 100, current 90, adding 20 projects 110 > 100, so an add of 10 is
				// applied and current lands on 100. A projection of exactly 100 is not capped.
				if(statBase.GetCurrentValue() + modifier.GetValue() > statBase.GetBaseValue()) {

					// The substitute always targets the Modified layer, whatever layer the
					// original named.
					modifierToApply = new AddStatModifier(
						modifier.type, 
						modifier.ID, 
						statBase.GetBaseValue() - statBase.GetCurrentValue(), 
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

				// The projection is current plus current times the factor; with current 90 and
				// factor 0.5 that is 135, so the same add of 10 replaces it.
				if(statBase.GetCurrentValue() + (statBase.GetCurrentValue() * modifier.GetValue()) > statBase.GetBaseValue()) {

					modifierToApply = new AddStatModifier(
						modifier.type, 
						modifier.ID, 
						statBase.GetBaseValue() - statBase.GetCurrentValue(), 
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
