/*
 * Wraps an item's static template and its dynamic data, and exposes template fields and saved
 * stats through properties. Init must run before use: it parses type and categories from template
 * strings and builds the stat modifiers. The modifiers come from the per-instance stats_modified
 * arrays in Data, not from the template. They are rebuilt only by Init or Refresh, so changes to
 * Data, including LevelUp, show up in Modifiers only after Refresh.
 */
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Lang;
using Zaltanix.RPG.Stats;
using Zenject;

namespace zaltanix.corebase
{
	public class Item : IModel
	{
		protected List<StatModifier> modifiers;

		public ItemStaticModel Template { get; protected set; }

		public ItemDynamicModel Data { get; protected set; }

		public string Id
		{
			get
			{
				return Data.id;
			}
			set
			{
				Data.id = value;
			}
		}

		public string TemplateId => Template.id;

		/// <summary>
		/// Data.level is zero-based and the getter adds one, so a stored 0 reads as level 1.
		/// </summary>
		public int Level
		{
			get
			{
				return Data.level + 1;
			}
			private set
			{
				Data.level = value;
			}
		}

		public int Quantity
		{
			get
			{
				return Data.quantity;
			}
			set
			{
				Data.quantity = value;
			}
		}

		public ItemType Type { get; protected set; }

		public bool IsStackable => Template.is_stackable;

		public int StackSize => Template.stack_size;

		public ItemCategory[] Categories { get; protected set; }

		public string DescriptionKey => Template.definition_key;

		public string[] StatsModified => Data.stats_modified;

		public string[] StatsModifiedValues => Data.stats_modified_values;

		public string[] StatsStaticModified => Template.StatsModified;

		public string[] StatsStaticModifiedValues => Template.StatsModifiedValues;

		public string[] CraftingMaterials => Template.CraftingMaterials;

		public int[] CraftingAmount => Template.CraftingAmount;

		public string[] CraftingStats => Template.CraftingStats;

		public int[] CraftingStatsAmount => Template.CraftingStatsAmount;

		public IEnumerable<StatModifier> Modifiers => modifiers;

		public string GetCraftingCurrency()
		{
			return Template.crafting_currency;
		}

		public int GetCraftingCost()
		{
			return Template.crafting_cost;
		}

		[Inject]
		public Item()
		{
		}

		public Item(ItemStaticModel template, ItemDynamicModel data)
		{
			Init(template, data);
		}

		public virtual void Init(ItemStaticModel template, ItemDynamicModel data)
		{
			modifiers = new List<StatModifier>();
			Template = template;
			Data = data;
			Type = EnumBaseType.Parse<ItemType>(template.type);
			Categories = EnumBaseType.Parse<ItemCategory>(template.Categories);
			CreateAndSetModifiers();
		}

		/// <summary>
		/// Clearing first makes a rebuild replace the previous modifiers instead of appending to
		/// them. Names and values are paired by index, so stats_modified_values must be at least as
		/// long as stats_modified. Empty names and names that parse to StatType.NONE are skipped,
		/// and every modifier is parsed as EStatValueType.Equipped.
		/// </summary>
		protected virtual void CreateAndSetModifiers()
		{
			StatModifierFactory statModifierFactory = new StatModifierFactory();
			modifiers.Clear();
			string[] statsModified = StatsModified;
			string[] statsModifiedValues = StatsModifiedValues;
			for (int i = 0; i < statsModified.Length; i++)
			{
				if (!string.IsNullOrEmpty(statsModified[i]))
				{
					StatType statType = EnumBaseType.Parse<StatType>(StatsModified[i]);
					if (statType != StatType.NONE)
					{
						StatModifier item = statModifierFactory.Parse(statsModifiedValues[i], statType, false, false, EStatValueType.Equipped);
						modifiers.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Only increments the stored level. Modifiers stay unchanged until Refresh rebuilds them.
		/// </summary>
		public virtual void LevelUp()
		{
			Data.level++;
		}

		public virtual void Refresh()
		{
			CreateAndSetModifiers();
		}
	}
}
