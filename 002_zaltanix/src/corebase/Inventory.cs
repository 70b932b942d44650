/*
 * Joins an inventory's static template, which holds sizes and costs per level and slot categories,
 * with its dynamic slot data. Slots store only item ids, and the Item objects are resolved through
 * the injected IWarehouse. Init must run before any other member, because the parameterless
 * injection constructor leaves every field null. Adding an item checks slot category and
 * emptiness, and it merges quantity into an existing stackable item of the same template. Removing
 * by slot also unregisters the item from the warehouse and from the game dynamic model.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Lang;
using Zenject;

namespace zaltanix.corebase
{
	public class Inventory : IModel
	{
		protected IWarehouse<Item> itemsWarehouse;

		protected IGameDynamicModel gameDynamicModel;

		public InventoryStaticModel Template { get; protected set; }

		public InventoryDynamicModel Data { get; protected set; }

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

		public bool IsOwnerAffected => Template.affect_owner;

		/// <summary>
		/// Data.level indexes the template arrays directly. For example, level 1 with size [4,6,8]
		/// gives 6 slots, and a level past the array's end throws.
		/// </summary>
		public int Size => Template.size[Data.level];

		public int UpgradeCost => Template.upgrade_cost[Data.level];

		public int Level => Data.level;

		public ItemCategory[] CategoriesAllowed { get; protected set; }

		[Inject]
		public Inventory()
		{
		}

		public Inventory(InventoryStaticModel template, InventoryDynamicModel data, IWarehouse<Item> itemsWarehouse, IGameDynamicModel gameDynamicModel)
		{
			Init(template, data, itemsWarehouse, gameDynamicModel);
		}

		/// <summary>
		/// CategoriesAllowed is sized by the last size entry, and slot_groups is padded with its
		/// last group. With size [4,6,8] and two groups g0 and g1, the eight slots become g0, g1,
		/// g1, g1, g1, g1, g1, g1. An empty slot_groups makes array.Length - 1 equal -1, which
		/// throws.
		/// </summary>
		public virtual void Init(InventoryStaticModel template, InventoryDynamicModel data, IWarehouse<Item> itemsWarehouse, IGameDynamicModel gameDynamicModel)
		{
			this.itemsWarehouse = itemsWarehouse;
			this.gameDynamicModel = gameDynamicModel;
			Template = template;
			Data = data;
			int num = template.size[template.size.Length - 1];
			CategoriesAllowed = new ItemCategory[num];
			ItemCategory[] array = EnumBaseType.Parse<ItemCategory, ItemCategory>(template.slot_groups);
			for (int i = 0; i < CategoriesAllowed.Length; i++)
			{
				if (i < array.Length)
				{
					CategoriesAllowed[i] = array[i];
				}
				else
				{
					CategoriesAllowed[i] = array[array.Length - 1];
				}
			}
		}

		public Item GetItemBySlotPosition(int sourceSlotId)
		{
			Item result = null;
			Slot slotByPosition = Data.GetSlotByPosition(sourceSlotId);
			if (slotByPosition != Slot.NullSlot)
			{
				result = itemsWarehouse.Find(slotByPosition.itemId);
			}
			return result;
		}

		public void SetOrRemoveSlot(int sourceSlotId, string targetItemId)
		{
			Data.SetOrRemoveSlot(sourceSlotId, targetItemId);
		}

		public bool CanStoreItem(Item item)
		{
			if (FindFreeValidSlotForItem(item) > -1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Capping the scan at CategoriesAllowed.Length stops IsValidSlot from indexing past the
		/// array. The result is the lowest valid slot, or -1 when there is none.
		/// </summary>
		private int FindFreeValidSlotForItem(Item item)
		{
			for (int i = 0; i < Math.Min(Size, CategoriesAllowed.Length); i++)
			{
				if (IsValidSlot(i, item))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A slot accepts an item when its category matches or is ALL, and the slot is either empty
		/// or holds the same stackable template. Throws if slotIndex is outside CategoriesAllowed.
		/// </summary>
		public bool IsValidSlot(int slotIndex, Item item)
		{
			ItemCategory itemCategory = CategoriesAllowed[slotIndex];
			if (itemCategory == ItemCategory.ALL || Array.IndexOf(item.Categories, itemCategory) >= 0)
			{
				Item itemBySlotPosition = GetItemBySlotPosition(slotIndex);
				if (itemBySlotPosition == null)
				{
					return true;
				}
				if (item.IsStackable && item.Template.id == itemBySlotPosition.Template.id)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Prefers the first item of this template with Quantity above 0. Failing that, it returns
		/// the last depleted item of the template it met, or null when none is slotted.
		/// </summary>
		public Item GetitemByTemplate(string templateName)
		{
			Item item = null;
			Item item2 = null;
			foreach (Slot value in Data._slots.Values)
			{
				Item item3 = itemsWarehouse.Find(value.itemId);
				if (item3 != null && item3.Template.id == templateName)
				{
					if (item3.Quantity > 0)
					{
						item = item3;
						break;
					}
					item2 = item3;
				}
			}
			if (item == null)
			{
				return item2;
			}
			return item;
		}

		public List<Item> GetItems()
		{
			List<Item> list = new List<Item>();
			foreach (Slot value in Data._slots.Values)
			{
				Item item = itemsWarehouse.Find(value.itemId);
				if (item != null)
				{
					list.Add(item);
				}
			}
			return list;
		}

		public bool AddItem(Item item)
		{
			int num = FindFreeValidSlotForItem(item);
			if (num > -1)
			{
				return DoAddItemAtSlot(num, item);
			}
			return false;
		}

		public bool AddItemAtSlot(int slotPosition, Item item)
		{
			if (IsValidSlot(slotPosition, item))
			{
				return DoAddItemAtSlot(slotPosition, item);
			}
			return false;
		}

		/// <summary>
		/// Stacking goes by stackable template: an existing item of the same template absorbs the quantity,
		/// adding at least 1, and the new item gets no slot of its own. Because of this, the chosen
		/// slotPosition may be ignored.
		/// </summary>
		private bool DoAddItemAtSlot(int slotPosition, Item item)
		{
			if (Contains(item.Id))
			{
				return false;
			}
			Item itemByTemplate = GetitemByTemplate(item.TemplateId);
			if (itemByTemplate != null && item.IsStackable)
			{
				// For example, an existing stack of 3 plus a new item with Quantity 0 becomes 4.
				// The method still returns true even though the new item's id is never slotted.
				itemByTemplate.Quantity += Math.Max(item.Quantity, 1);
			}
			else
			{
				Data.SetSlot(slotPosition, item.Id);
			}
			return true;
		}

		public void RemoveSlot(int slotId)
		{
			// The slot is read before it is removed, because once it is gone the position lookup
			// yields Slot.NullSlot and the item id would be lost.
			Slot slotByPosition = Data.GetSlotByPosition(slotId);
			Data.RemoveSlot(slotId);
			itemsWarehouse.Unregister(slotByPosition.itemId);
			gameDynamicModel.RemoveItem(slotByPosition.itemId);
		}

		/// <summary>
		/// Frees only the first slot holding the item. Unlike RemoveSlot, it leaves the item
		/// registered in the warehouse and in the game dynamic model.
		/// </summary>
		public void Remove(Item craftItem)
		{
			foreach (Slot value in Data._slots.Values)
			{
				if (value.itemId == craftItem.Id)
				{
					Remove(value);
					break;
				}
			}
		}

		public void Remove(Slot slot)
		{
			Data.RemoveSlot(slot);
		}

		public bool Contains(string itemId)
		{
			return Data.GetSlotByItemId(itemId) != Slot.NullSlot;
		}

		public Item GetItemById(string itemId)
		{
			if (Data.GetSlotByItemId(itemId) != Slot.NullSlot)
			{
				return itemsWarehouse.Find(itemId);
			}
			return null;
		}

		/// <summary>
		/// When no item of this template is slotted, the item is registered in the warehouse and
		/// its own slot position is returned. Otherwise the position of the existing item of that
		/// template is returned, which is where stacking adds quantity.
		/// </summary>
		public int GetSlotPostion(Item item)
		{
			Item itemByTemplate = GetitemByTemplate(item.TemplateId);
			if (itemByTemplate == null)
			{
				itemsWarehouse.Register(item.Id, item);
			}
			if (itemByTemplate == null || itemByTemplate.Id == item.Id)
			{
				return Data.GetSlotByItemId(item.Id).position;
			}
			return Data.GetSlotByItemId(itemByTemplate.Id).position;
		}

		public int GetSlotPostion(string itemID)
		{
			return Data.GetSlotByItemId(itemID).position;
		}
	}
}
