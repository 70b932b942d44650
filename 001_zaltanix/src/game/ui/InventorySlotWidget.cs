/*
 * Represents one slot of an InventoryWidget holding at most one item widget. SetSlotData assigns
 * the owning inventory widget and slot index, SetItem places an item widget and snaps it in, and
 * SwapItems exchanges item widgets with another slot. CanStoreItem asks the underlying inventory
 * whether an item fits this slot.
 */
using zaltanix.corebase;

using UnityEngine;

namespace zaltanix.game.ui
{

    public class InventorySlotWidget : MonoBehaviour
    {
        public InventoryWidget inventoryWidget { get; private set; }

        public int slotId { get; private set; }

        public InventoryItemWidget itemWidget;

        public void Enable()
        {
            this.gameObject.SetActive(true);
        }
        /// <summary>
        /// Resets the slot to index -1 and no inventory widget, then drops its item widget
        /// reference; the item widget itself is not destroyed here.
        /// </summary>
        public void Disable()
        {
            this.gameObject.SetActive(false);

            SetSlotData(null, -1);
            SetItem(null);
        }

        /// <summary>
        /// An item widget already in the slot receives the new inventory widget too, keeping its
        /// clicks and drags tied to the right inventory.
        /// </summary>
        public void SetSlotData(InventoryWidget newInventoryWidget, int newSlotIndex)
        {
            this.inventoryWidget = newInventoryWidget;
            this.slotId = newSlotIndex;

            if (this.itemWidget != null)
            {
                this.itemWidget.SetInventoryWidget(this.inventoryWidget);
            }
        }

        /// <summary>
        /// Null just empties the slot. A non-null widget receives this slot's inventory widget and
        /// this slot, which snaps it into place.
        /// </summary>
        public void SetItem(InventoryItemWidget newItem)
        {
            this.itemWidget = newItem;

            if (this.itemWidget != null)
            {
                this.itemWidget.SetInventoryWidget(this.inventoryWidget);
                this.itemWidget.SetSlot(this);
            }
        }

        /// <summary>
        /// This slot's widget is saved before being overwritten, so each slot ends up with the
        /// other's widget, including when one side is empty.
        /// </summary>
        public void SwapItems(InventorySlotWidget otherSlot)
        {
            InventoryItemWidget otherItemWidget = this.itemWidget;
            this.SetItem(otherSlot.itemWidget);
            otherSlot.SetItem(otherItemWidget);
        }

        /// <summary>
        /// Delegates to the inventory's IsValidSlot with this slot's index, so the slot needs an
        /// inventory widget set.
        /// </summary>
        public bool CanStoreItem(Item item)
        {
            return this.inventoryWidget.inventory.IsValidSlot(this.slotId, item);
        }
    }

}
