/*
 * Boots the game, opens the inventory from the market and drives the slot widgets with synthetic
 * pointer events. It checks that the item shows its name on click and returns to its slot when
 * dropped on nothing. A drop on equipment slot 1 must move it there in both the widgets and the
 * equipment1 inventory data, and a drop on the remove slot must leave that data slot as
 * Slot.NullSlot.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using zaltanix.game.ui;

namespace Game.Tests
{
    /// <summary>
    /// The inventory menu from the market's InventoryButton: a click shows an item's info,
    /// a drag moves it into the equipment, a drop on the remove slot throws it away.
    /// </summary>
    public class InventoryMenuTests
    {
        /// <summary>
        /// Sends pointer down, drag and end drag to the item, setting pointerEnter just before the
        /// end so the drop target is the object under the release; null means no target.
        /// </summary>
        private static void DragAndDrop(GameObject item, GameObject target)
        {
            var data = new PointerEventData(null) { button = PointerEventData.InputButton.Left };
            ExecuteEvents.Execute(item, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(item, data, ExecuteEvents.dragHandler);
            data.pointerEnter = target;
            ExecuteEvents.Execute(item, data, ExecuteEvents.endDragHandler);
        }

        [Fact]
        public void ItemsAreDraggedIntoTheEquipmentAndOntoTheRemoveSlot()
        {
            using GameHost host = GameHost.Start();
            Assert.True(host.WaitUntil(() => host.MarketEntered, 30f), "the boot never reached the market");
            Assert.True(host.Click("InventoryButton"));
            var menu = host.Find<InventoryMenu>();
            InventorySlotWidget[] baseSlots = menu.inventoryWidget.GetComponentsInChildren<InventorySlotWidget>();
            InventorySlotWidget[] equipment = menu.equipmentWidget.GetComponentsInChildren<InventorySlotWidget>();
            // The layout is fixed at four base slots and two equipment slots, and the first base
            // slot holds the item used throughout.
            Assert.Equal(new[] { 4, 2 }, new[] { baseSlots.Length, equipment.Length });
            InventoryItemWidget amulet = baseSlots[0].itemWidget;

            ExecuteEvents.Execute(amulet.gameObject, new PointerEventData(null), ExecuteEvents.pointerClickHandler);
            Assert.Contains("NameLabel: amulet", host.ScreenTexts());

            // Released where no widget is under the pointer, the item goes back to its slot.
            DragAndDrop(amulet.gameObject, null);
            Assert.Same(baseSlots[0].transform, amulet.transform.parent);

            DragAndDrop(amulet.gameObject, equipment[1].gameObject);
            var inventories = host.Container.Resolve<IWarehouse<Inventory>>();
            // The data moves with the widget: position 1 of equipment1 now holds amulet2.
            Assert.Equal("amulet2", inventories.Find("equipment1").Data.GetSlotByPosition(1).itemId);
            Assert.Same(amulet, equipment[1].itemWidget);
            Assert.Null(baseSlots[0].itemWidget);
            Assert.Same(equipment[1].transform, amulet.transform.parent);

            DragAndDrop(amulet.gameObject, menu.GetComponentInChildren<RemoveItemSlotWidget>().gameObject);
            Assert.Same(Slot.NullSlot, inventories.Find("equipment1").Data.GetSlotByPosition(1));
            Assert.Null(equipment[1].itemWidget);
        }
    }
}
