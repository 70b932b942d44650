using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.RPG.Stats.Linking;
using UniRx;
using UnityEngine;

namespace Zaltanix.RPG.Stats {
	/// <summary>
	/// Keeps track of the modifiers to apply for this stat, and the new values for it (base, modified and currents).
	/// The way it is to do the calculations follow:
	///
	/// 1) Create the stat (StatModel)
	/// 2) Add an StatModifier to it (AddStat...)
	/// 3) The point 2 calls SetValue of the corresponding type
	/// 3.1) It stays if it is a temporal modifier
	/// 3.2) If it is a permanent modifier, it doesn't store the StatModifier
	/// </summary>
	public sealed class Stat : IStat, Zaltanix.RPG.Stats.Linking.IStatLinkable {

		/// <summary>
		/// Accessor to the stat type
		/// </summary>
		public StatType Type { get; private set; }

		/// <summary>
		/// An equipped stat is a stat calculated by permanent modifiers, eg: dagger adding X damage point without using it
		/// </summary>
		private List<StatModifier> equippedModifiers; 
		private List<StatLinker> equippedLinkers;

		/// <summary>
		/// Modified stat is the stat calculated using dynamic modifiers, eg: The damage of an attack when hitting an enemy
		/// </summary>
		private List<StatModifier> modifiers; 
		private List<StatLinker> linkers; 

		/// <summary>
		/// Current value of the base stat, eg: Player stat without any bonus 
		/// </summary>
		protected float characterValue;
		/// <summary>
		/// Current value of the equipped stat, eg: The damage bonus of a shortsword without using it
		/// </summary>
		protected float equippedValue;
		/// <summary>
		/// Current value of the final stat, eg: The damage of an attack
		/// </summary>
		protected ReactiveProperty<float> modifiedValue;

		/// <summary>
		/// Last value seen by an OnValueDecreased filter. It is updated on every emission, decreased
		/// or not; each filter compares with the last value it saw itself.
		/// </summary>
		internal float lastValue { get; private set; }
		
		/// <summary>
		/// A null stat that represents a default return with proper empty calls
		/// </summary>
		public static readonly IStat NullStat = new NullStat();

		/// <summary>
		/// All three layers start equal to baseValue.
		/// </summary>
		public Stat(StatType type, float baseValue) {
			this.Type = type;
			this.characterValue = baseValue;
			this.equippedValue = baseValue;
			this.lastValue = baseValue;
			this.modifiedValue = new ReactiveProperty<float>(baseValue);

			this.equippedModifiers = new List<StatModifier>();
			this.equippedLinkers = new List<StatLinker>();
			this.modifiers = new List<StatModifier>();
			this.linkers = new List<StatLinker>();
		}

		/// <summary>
		/// Returns the value depending on the 'valueType' passed
		/// </summary>
		public float GetValue(EStatValueType valueType) {
			switch (valueType) {
				case EStatValueType.Character:
					return characterValue;
				case EStatValueType.Equipped:
					return equippedValue;
				case EStatValueType.Modified:
					return modifiedValue.Value;
				default:
					return 0;
			}
		}

		[Obsolete("Use GetValue instead with the appropiate type")]
		public float GetBaseValue() {
			// Returns the equipped layer, not characterValue.
			return equippedValue;
		}

		public float GetCurrentValue() {
			return modifiedValue.Value;
		}

		/// <summary>
		/// Sets the value of the stat based on the type sent
		/// </summary>
		internal void InternalSetValue(EStatValueType valueType, float value) {
			switch (valueType) {
				case EStatValueType.Character:
					this.characterValue = value;
					break;
				case EStatValueType.Equipped:
					this.equippedValue = value;
					break;
				case EStatValueType.Modified:
					this.modifiedValue.Value = value;
					break;
			}
		}

		/// <summary>
		/// Writing a layer rebuilds the layers above it. A write to Modified is never rebuilt, so
		/// it lasts only until a lower layer changes.
		/// </summary>
		public void SetValue(EStatValueType valueType, float value) {
			InternalSetValue(valueType, value);
			CalculateValue(valueType);
		}

		public void AddValue(EStatValueType valueType, float value) {
			InternalSetValue(valueType, GetValue(valueType) + value);
			CalculateValue(valueType);
		}

		public void SubstractValue(EStatValueType valueType, float value) {
			InternalSetValue(valueType, GetValue(valueType) - value);
			CalculateValue(valueType);
		}

		/// <summary>
		/// These write Modified directly with no rebuild, so the next rebuild from Equipped
		/// discards them.
		/// </summary>
		public void AddToModifiedValue(float value) {
			modifiedValue.Value += value;
		}

		public void SubstractFromModifiedValue(float value) {
			modifiedValue.Value -= value;
		}
		
		public void SetModifiedValue(float value) {
			modifiedValue.Value = value;
		}

		/// <summary>
		/// Calculates the value based in 'equippedValue' as base
		/// </summary>
		private void CalculateEquippedValue() {
			// Equipped is reset to the character value before its stored modifiers and linkers are
			// reapplied. Otherwise each rebuild would stack on the previous result.
			equippedValue = characterValue;
			ApplyModifiers(equippedModifiers);
			ApplyLinkers(equippedLinkers);
			CalculateModifiedValue();
		}

		/// <summary>
		/// Calculates the value based in 'modifiedValue' as base
		/// </summary>
		private void CalculateModifiedValue() {
			// Rebuilds on a scratch property so subscribers see only the final value in one
			// assignment, not each intermediate modifier step.
			var modifiedValueTemp = modifiedValue;
			modifiedValue = new ReactiveProperty<float>(equippedValue);
			ApplyModifiers(modifiers);
			ApplyLinkers(linkers);
			var value = modifiedValue.Value;
			modifiedValue = modifiedValueTemp;
			modifiedValue.Value = value;
		}

		/// <summary>
		/// Calls the calculation depeding on the type to be calculated first
		/// </summary>
		private void CalculateValue(EStatValueType modifiedValueType) {
			// Character rebuilds Equipped and then Modified. Equipped rebuilds only Modified.
			// Modified rebuilds nothing.
			switch (modifiedValueType) {
				case EStatValueType.Modified:
					return;
				case EStatValueType.Character:
					CalculateEquippedValue();
					break;
				case EStatValueType.Equipped:
					CalculateModifiedValue();
					break;
			}
		}

		/// <summary>
		/// Applies the given modifiers
		/// </summary>
		private void ApplyModifiers(List<StatModifier> modifiersToApply) {
			for (int i = 0; i < modifiersToApply.Count; i++) {
				modifiersToApply[i].ApplyTo(this);
			}
		}

		/// <summary>
		/// Applies the linkers
		/// </summary>
		private void ApplyLinkers(List<StatLinker> linkersToApply) {
			for (int i = 0; i < linkersToApply.Count; i++) {
				linkersToApply[i].ApplyTo(this);
			}
		}

		/// <summary>
		/// The modifier is applied once to its layer. Only non-permanent ones are stored. A
		/// permanent effect is lost when its layer is next rebuilt from the layer below.
		/// </summary>
		public void AddModifier(StatModifier modifier) {
			if (modifier.IsNull()) {
				Debug.LogError("#Stats# Received modifier is null");
				return;
			}
			modifier.ApplyTo(this);

			if(!modifier.IsPermanent) {
				GetModifiers(modifier.valueType)?.Add(modifier);
			}
			CalculateValue(modifier.valueType);
		}

		/// <summary>
		/// Character has no modifier list and gets null, so a Character-layer modifier is applied but not stored.
		/// </summary>
		private List<StatModifier> GetModifiers(EStatValueType modifiedValueType) {
			switch (modifiedValueType) {
				case EStatValueType.Equipped:
					return equippedModifiers;
				case EStatValueType.Modified:
					return modifiers;
			}
			return null;
		}

		public void DeleteModifier(StatModifier modifier) {
			List<StatModifier> modifierList = GetModifiers(modifier.valueType);
			if(modifierList.Contains(modifier)) {
				// Unapplies while the layer still holds the modifier's effect, then rebuilds the
				// layers above.
				modifier.UnApplyFrom(this);
				modifierList.Remove(modifier);
				CalculateValue(modifier.valueType);
			}
		}

		public void ClearModifiers(EStatValueType valueType) {
			GetModifiers(valueType).Clear();
			// Rebuilt from the layer below, so the cleared modifiers' effects go too.
			CalculateValue(valueType == EStatValueType.Modified ? EStatValueType.Equipped : EStatValueType.Character);
		}

		/// <summary>
		/// Rebuilds every layer from characterValue, so permanent effects applied earlier are also
		/// dropped.
		/// </summary>
		public void ClearModifiers() {
			equippedModifiers.Clear();
			modifiers.Clear();
			CalculateValue(EStatValueType.Character);
		}

		public void AddLinker(StatLinker linker) {
			if (linker.IsNull()) {
				Debug.LogError("#Stat# Trying to add a null linker");
				return;
			}
			// Linkers go on the Modified list and are applied at once without a rebuild.
			linkers.Add(linker);
			linker.ApplyTo(this);
		}

		public void ClearLinkers() {
			// Iterates over a copy because RemoveLinker removes from linkers.
			foreach(var linker in new List<StatLinker>(linkers)) {
				RemoveLinker(linker);
			}
			linkers.Clear();
		}

		public void RemoveLinker(StatLinker linker) {
			if (linker.IsNull()) {
				Debug.LogError("#Stat# Trying to remove a null linker");
				return;
			}
			if(linkers.Contains(linker)) {
				linkers.Remove(linker);
				linker.UnApplyFrom(this);
			}
		}

		private List<StatLinker> GetLinkers(EStatValueType modifiedValueType) {
			switch (modifiedValueType) {
				case EStatValueType.Equipped:
					return equippedLinkers;
				case EStatValueType.Modified:
					return linkers;
			}
			return null;
		}

		public UniRx.IObservable<float> Where(Func<float, bool> predicate) {
			return modifiedValue.Where(predicate);
		}

		public UniRx.IObservable<float> SubscribeOnValueChange() {
			return modifiedValue.AsObservable();
		}

		/// <summary>
		/// Emits only values lower than the previous one. For example, 10→8 emits 8 and 8→9 emits
		/// nothing.
		/// </summary>
		public UniRx.IObservable<float> OnValueDecreased() {
			float seen = lastValue;
			return modifiedValue.Where(x => {
				if (x < seen)
				{
					lastValue = seen = x;
					return true;
				}
				lastValue = seen = x;
				return false;
			});
		}
	}
}
