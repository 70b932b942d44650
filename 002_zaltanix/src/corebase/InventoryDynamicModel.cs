/*
 * Serializable slot state of one inventory, with slots keyed by position in _slots. Lookup by item
 * id is a linear scan that returns the first match, and lookups that find nothing return the
 * shared Slot.NullSlot.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace zaltanix.corebase
{
	[Serializable]
	public class InventoryDynamicModel
	{
		public string id;

		public string templateId;

		public int level;

		internal Dictionary<int, Slot> _slots = new Dictionary<int, Slot>();

		/// <summary>
		/// The getter builds a new list on each call, so edits to the returned list never reach
		/// _slots. Replace makes Json.NET hand a fresh list to the setter instead of appending to
		/// that copy. A duplicate position in the input makes Add throw ArgumentException.
		/// </summary>
		[JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
		public List<Slot> slots
		{
			get
			{
				return new List<Slot>(_slots.Values);
			}
			set
			{
				_slots.Clear();
				foreach (Slot item in value)
				{
					_slots.Add(item.position, item);
				}
			}
		}

		public Slot GetSlotByPosition(int position)
		{
			if (_slots.TryGetValue(position, out var value))
			{
				return value;
			}
			return Slot.NullSlot;
		}

		public Slot GetSlotByItemId(string itemId)
		{
			foreach (Slot value in _slots.Values)
			{
				if (value.itemId == itemId)
				{
					return value;
				}
			}
			return Slot.NullSlot;
		}

		/// <summary>
		/// Creates the slot when the position is empty. Otherwise it just replaces the item id in
		/// the existing slot.
		/// </summary>
		public void SetSlot(int position, string itemId)
		{
			Slot slot = GetSlotByPosition(position);
			if (slot == Slot.NullSlot)
			{
				slot = new Slot();
				slot.position = position;
				_slots.Add(position, slot);
			}
			slot.itemId = itemId;
		}

		public void RemoveSlot(Slot slot)
		{
			RemoveSlot(slot.position);
		}

		public void RemoveSlot(int position)
		{
			if (_slots.ContainsKey(position))
			{
				_slots.Remove(position);
			}
		}

		public void SetOrRemoveSlot(int position, string itemId)
		{
			if (string.IsNullOrEmpty(itemId))
			{
				RemoveSlot(position);
			}
			else
			{
				SetSlot(position, itemId);
			}
		}

		public int Count()
		{
			return _slots.Count;
		}
	}
}
