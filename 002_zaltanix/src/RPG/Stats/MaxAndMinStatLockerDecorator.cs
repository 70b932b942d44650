/*
 * Wraps another stat and forwards every call to it, except that added modifiers are kept from
 * pushing the current value above the base value or below zero. When an additive or multiplicative
 * modifier would overshoot, AddModifier gives the wrapped stat a substitute additive modifier
 * worth exactly the distance to the limit. It records that substitute under the original modifier,
 * so DeleteModifier can later remove the substitutes when given the original. Modifiers that stay
 * in range, and other modifier kinds, pass through unchanged and are not recorded.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using UniRx;

namespace Zaltanix.RPG.Stats
{
    public class MaxAndMinStatLockerDecorator : IStat
    {
        /// <summary>
        /// The wrapped stat holds the actual modifiers and value; this class only reads its base
        /// and current values to compute the clamps.
        /// </summary>
        IStat statBase;

        public StatType Type => statBase.Type;

        /// <summary>
        /// Maps each caller-supplied modifier that needed clamping to the substitutes actually
        /// given to the wrapped stat; one original can collect several substitutes if it is added
        /// more than once.
        /// </summary>
        Dictionary<StatModifier, List<StatModifier>> modifiers = new Dictionary<StatModifier, List<StatModifier>>();

        public MaxAndMinStatLockerDecorator(IStat statToDecorate)
        {
            statBase = statToDecorate;
        }

        public void AddModifier(StatModifier modifier)
        {
            // A modifier for which IsNull reports true is forwarded as is, before any of its
            // values are read.
            if (modifier.IsNull())
            {
                statBase.AddModifier(modifier);
                return;
            }
            
            StatModifier modifierToAdd = modifier;

            if (modifier is AddStatModifier)
            {
                // Upper clamp: with base 100 and current 80, adding 30 would give 110, so a
                // substitute of 100 - 80 = 20 is added instead.
                if ((statBase.GetCurrentValue() + modifier.GetValue()) > statBase.GetBaseValue())
                {
                    modifierToAdd = new AddStatModifier(modifier.type, modifier.ID, (statBase.GetBaseValue() - statBase.GetCurrentValue()), modifier.IsPermanent, EStatValueType.Modified);

                    if(modifiers.ContainsKey(modifier))
                        modifiers[modifier].Add(modifierToAdd);
                    else
                        modifiers.Add(modifier, new List<StatModifier> { modifierToAdd });
                    
                }
                else if ((statBase.GetCurrentValue() + modifier.GetValue()) < 0)
                {
                    // Lower clamp: with current 10, adding -25 would give -15, so the substitute
                    // is -10, which brings the value to exactly zero.
                    modifierToAdd = new AddStatModifier(modifier.type, modifier.ID, -statBase.GetCurrentValue(), modifier.IsPermanent, EStatValueType.Modified);
                    
                    if(modifiers.ContainsKey(modifier))
                        modifiers[modifier].Add(modifierToAdd);
                    else
                        modifiers.Add(modifier, new List<StatModifier> { modifierToAdd });
                }
            }
            else if (modifier is MultiplyStatModifier)
            {
                // The multiplier is treated as a fraction of the current value: current 80 with
                // 0.5 gives 80 + 40 = 120, which against base 100 is replaced by an additive 20.
                float newValue = statBase.GetCurrentValue() + (statBase.GetCurrentValue() * modifier.GetValue());

                if (newValue > statBase.GetBaseValue())
                {
                    modifierToAdd = new AddStatModifier(modifier.type, modifier.ID, (statBase.GetBaseValue() - statBase.GetCurrentValue()), modifier.IsPermanent, EStatValueType.Modified);

                    if(modifiers.ContainsKey(modifier))
                        modifiers[modifier].Add(modifierToAdd);
                    else
                        modifiers.Add(modifier, new List<StatModifier> { modifierToAdd });
                }
                else if (newValue < 0)
                {
                    modifierToAdd = new AddStatModifier(modifier.type, modifier.ID, -statBase.GetCurrentValue(), modifier.IsPermanent, EStatValueType.Modified);
                    
                    if(modifiers.ContainsKey(modifier))
                        modifiers[modifier].Add(modifierToAdd);
                    else
                        modifiers.Add(modifier, new List<StatModifier> { modifierToAdd });
                }
            }

            // This is either the original modifier or its substitute; only the substitute path was
            // recorded in the dictionary.
            statBase.AddModifier(modifierToAdd);
        }

        public void ClearModifiers()
        {
            statBase.ClearModifiers();
        }

        public void DeleteModifier(StatModifier modifier)
        {
            List<StatModifier> list;
            // Originals that were clamped are removed through their recorded substitutes; anything
            // else, including unclamped originals, is passed straight to the wrapped stat.
            if (modifiers.TryGetValue(modifier, out list))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    statBase.DeleteModifier(list[i]);
                }

                modifiers.Remove(modifier);
            }
            else
            {
                statBase.DeleteModifier(modifier);
            }
        }

        public float GetBaseValue()
        {
            return statBase.GetBaseValue();
        }

        public float GetCurrentValue()
        {
            return statBase.GetCurrentValue();
        }

        public UniRx.IObservable<float> OnValueDecreased()
        { 
            return statBase.OnValueDecreased();
        }

        public UniRx.IObservable<float> SubscribeOnValueChange()
        {
            return statBase.SubscribeOnValueChange();
        }

        public UniRx.IObservable<float> Where(Func<float, bool> predicate)
        {
            return statBase.Where(predicate);
        }

        public float GetValue(EStatValueType valueType)
        {
            return statBase.GetValue(valueType);
        }
    }
}
