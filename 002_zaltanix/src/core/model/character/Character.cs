/*
 * Combines a character's immutable template with its mutable saved data and holds its stats in a
 * StatsCollection whose values change with equipped item modifiers. The constructor derives MAX_HP
 * from the template's HP range and an optional leveling curve, starts HP at that value, then calls
 * the SetupStats hook. It then equips every item from inventories flagged IsOwnerAffected.
 * Equipping and unequipping add or remove each item's modifier list and keep equipedItems in step.
 */
using zaltanix.corebase;
using Zaltanix.RPG.Stats;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class represents a character in game, basically handling stats, like HP, or total attack power
/// </summary>
namespace zaltanix.core.model.character {

	public class Character {

		public CharacterStaticModel Template { get; protected set; }
		public CharacterDynamicModel Data { get; private set; }

		public string Id { get { return Data.id; } }
		public string staticId { get { return Template.id; } }
		public int Level { get { return Data.level; } set { Data.level = value; } }
		public string TemplateId { get { return Template.id; } }

		public int ExperiencePoints { get { return Data.xp; } set { Data.xp = value; } }
		public int Fragments { get { return Data.fragments; } set { Data.fragments = value; } }
		public int HealthPoints { get { return Data.current_health; } set { Data.current_health = value; } }

		public string Name { get { return Template.name; } }
		public int Rarity { get { return Template.rarity; } }
		public int MaxLevel { get { return Template.max_level; } }

		public string[] InventoriesIDs { get { return Data.inventories; } }
		public Character EvolutionTarget { get; set; }

		/// <summary>
		/// Maps curve names, such as the template's hp_curve, to leveling data.
		/// </summary>
		protected Dictionary<string, LevelingStaticModel> leveling;
		protected Dictionary<string, Inventory> inventories = new Dictionary<string, Inventory>();
		public List<Item> equipedItems = new List<Item>();

		protected StatsCollection statsCollection;
		protected IStat HP;
		protected IStat MAX_HP;		

		public Character(CharacterStaticModel template, 
						 CharacterDynamicModel data,
						 Dictionary<string, LevelingStaticModel> leveling,
						 Dictionary<string, Inventory> inventories) {
			
			this.Template = template;
			this.Data = data;
			this.leveling = leveling;



			// A curve is used only when leveling is non-null and contains the template's hp_curve;
			// otherwise MAX_HP falls back to the template's top HP value, HP[1].
			if (leveling?.ContainsKey(template.hp_curve) ?? false) {
				MAX_HP = new Stat(StatType.MAX_HP, CalculateStatValue(template.HP, leveling[template.hp_curve].Curve));
			} else {

				MAX_HP = new Stat(StatType.MAX_HP, template.HP[1]);
			}

			

			// HP starts equal to MAX_HP as computed here, before SetupStats or any item modifiers
			// run.
			HP = new Stat(StatType.HP, MAX_HP.GetCurrentValue());

			statsCollection = new StatsCollection(new IStat[] {
				MAX_HP, HP
			});

			this.inventories = inventories;
			SetupStats();
			// Runs last because it needs statsCollection and inventories to be set.
			EquipAllItems();
		}

		protected float CalculateStatValue(int[] statLimits, float[] curve) {

			var min = statLimits[0];
			var max = statLimits[1];
			// The curve index comes from integer division of level times curve length by
			// max_level, clamped to valid indices: at level 5 with 10 curve points and max_level
			// 20, 50 / 20 = 2, so HP limits [100, 200] with curve[2] = 0.3 give ceil(100 + 100 *
			// 0.3) = 130.
			var mult = Mathf.Clamp(Data.level * curve.Length / Template.max_level, 0, curve.Length - 1);
			return Mathf.Ceil(min + (max - min) * curve[mult]);
		}

		public virtual void SetupStats() {}
		protected void EquipAllItems() {
			// Current equipment is removed first so that calling this again does not apply
			// modifiers twice; in the constructor the list is still empty.
			UnEquipItems(equipedItems);

			foreach (Inventory inventory in inventories.Values) {

				// Only inventories flagged IsOwnerAffected add modifiers to this character.
				if (inventory.IsOwnerAffected) {
					EquipItems(inventory.GetItems().ToArray());
				}
			}
		}

		#region #STATS#

		public IStat GetStat(StatType type) {
			return statsCollection.GetStat(type);
		}

		public float GetStatValue(StatType type) {
			return statsCollection.GetStat(type).GetCurrentValue();
		}

		#endregion

		#region #ITEMS#

		public override string ToString() {
			return Id + "[" + TemplateId + "]";
		}

		public void EquipItems(params Item[] storedItems) {

			foreach (Item newItem in storedItems) {
				EquipItem(newItem);
			}
		}

		public void EquipItem(Item item) {

			// Null items are logged and skipped, so the rest of a batch is still equipped.
			if (Zaltanix.Core.Game.Utils.ExtensionMethods.ObjectExtensions.IsNull(item)) {
				Debug.LogWarning("#Item# trying to add null item");
				return;
			}

			statsCollection.AddModifierList(item.Modifiers);
			equipedItems.Add(item);
		}

		public void UnEquipitem(Item item) {

			// An item not in equipedItems is only logged, and its modifiers are left untouched.
			if (equipedItems.Contains(item)) {
				statsCollection.RemoveModifierList(item.Modifiers);
				equipedItems.Remove(item);
			} else {
				Debug.LogError("#Item# trying to delete unequiped item");
			}
		}

		public void UnEquipItems(List<Item> items) {

			// Iterates over a copy because UnEquipitem removes from the list passed in, usually
			// equipedItems itself, and changing a List during foreach throws.
			foreach (Item item in items.ToArray()) {
				UnEquipitem(item);
			}
		}

		public void UnEquipItems(params Item[] items) {

			foreach (Item item in items) {
				UnEquipitem(item);
			}
		}

		protected Inventory GetInventoryByTemplate(string inventoryTemplateID) {
			Inventory goalInventory = null;
			// Returns null when no inventory with that template id was supplied.
			inventories.TryGetValue(inventoryTemplateID, out goalInventory);
			return goalInventory;
		}

		#endregion


	}
}
