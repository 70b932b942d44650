/*
 * Enable fills the view from the inventory set by SetInventory, which must come first because
 * Enable reads its Size. Slot widgets are kept in _slots and reused across calls. Item widgets are
 * released through Free and rebuilt on each Enable. Disable empties and disables every kept slot,
 * then hides the widget.
 */
using System.Collections.Generic;

using UnityEngine;

using Zenject;

using zaltanix.corebase;

namespace zaltanix.game.ui
{
    /// <summary>
    /// Shows one inventory: a slot widget for each slot of its size, holding an item widget where
    /// the slot holds an item. Item widgets being dragged are drawn under draggingItemTransform; a
    /// click on one shows it in itemInfoWidget.
    /// </summary>
    public class InventoryWidget : MonoBehaviour
    {
        public InventorySlotWidget slotPrefab;
        public InventoryItemWidget itemPrefab;
        public Transform slotsContainer;
        public RectTransform draggingItemTransform;
        public ItemInfoWidget itemInfoWidget;

        [Inject]
        public ItemSystem itemSystem { get; private set; }

        public Inventory inventory { get; private set; }

        private readonly List<InventorySlotWidget> _slots = new List<InventorySlotWidget>();

        public void SetInventory(Inventory newInventory)
        {
            this.inventory = newInventory;
        }

        public void Enable()
        {
            this.gameObject.SetActive(true);

            for (int i = 0; i < this.inventory.Size; i++)
            {
                // A slot is created only when the list is exactly one short of i, so it grows one
                // index at a time. With 4 slots kept and Size 6, indices 4 and 5 get new slots.
                if (i == this._slots.Count)
                {
                    this._slots.Add(Instantiate(this.slotPrefab, this.slotsContainer));
                }
                InventorySlotWidget slot = this._slots[i];
                // Freeing first drops the item widget left from the previous Enable, so a reused
                // slot never keeps a stale item.
                FreeItem(slot);
                slot.Enable();
                slot.SetSlotData(this, i);

                Item item = this.inventory.GetItemBySlotPosition(i);
                if (item != null)
                {
                    InventoryItemWidget itemWidget = Instantiate(this.itemPrefab, slot.transform);
                    itemWidget.Enable();
                    itemWidget.SetItem(item);
                    slot.SetItem(itemWidget);
                }
            }
            // When the inventory has shrunk, for example from 6 to 4, slots 4 and 5 stay in the
            // list but are emptied and disabled.
            for (int i = this.inventory.Size; i < this._slots.Count; i++)
            {
                FreeItem(this._slots[i]);
                this._slots[i].Disable();
            }
        }

        public void Disable()
        {
            foreach (InventorySlotWidget slot in this._slots)
            {
                FreeItem(slot);
                slot.Disable();
            }
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// A slot with no item widget is left untouched.
        /// </summary>
        private static void FreeItem(InventorySlotWidget slot)
        {
            if (slot.itemWidget != null)
            {
                slot.itemWidget.Free();
                slot.SetItem(null);
            }
        }
    }
}
