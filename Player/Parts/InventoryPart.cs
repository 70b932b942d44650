using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.game.ui;

namespace Player
{
    /// <summary>
    /// The inventory menu of the market scene, as the scene holds it: the menu (hidden) with the
    /// equipment and base inventory widgets, the item info panel, the remove slot and the layer
    /// dragged items are drawn on; the slot and item widget prefabs; and the InventoryButton that
    /// shows the menu and fills it with the local player's inventories.
    /// </summary>
    public class InventoryPart : HostPart
    {
        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var menuObject = new GameObject("InventoryMenu");
            menuObject.transform.SetParent(root, false);
            var menu = menuObject.AddComponent<InventoryMenu>();

            var dragging = (RectTransform)Child(menuObject, "DraggingItems").transform;
            var infoObject = Child(menuObject, "ItemInfo");
            var info = infoObject.AddComponent<ItemInfoWidget>();
            info.nameLabel = Child(infoObject, "NameLabel").AddComponent<TextMeshProUGUI>();
            info.levelLabel = Child(infoObject, "LevelLabel").AddComponent<TextMeshProUGUI>();
            info.quantityLabel = Child(infoObject, "QuantityLabel").AddComponent<TextMeshProUGUI>();
            infoObject.SetActive(false);
            Child(menuObject, "RemoveItemSlot").AddComponent<RemoveItemSlotWidget>();

            // The prefabs (assets, not in the scene's hierarchy).
            var slotPrefab = new GameObject("InventorySlot");
            slotPrefab.SetActive(false);
            slotPrefab.AddComponent<InventorySlotWidget>();
            var itemPrefab = new GameObject("InventoryItem");
            itemPrefab.SetActive(false);
            itemPrefab.AddComponent<CanvasGroup>();
            var item = itemPrefab.AddComponent<InventoryItemWidget>();
            item.icon = Child(itemPrefab, "Icon").AddComponent<Image>();
            item.quantityLabel = Child(itemPrefab, "QuantityLabel").AddComponent<TextMeshProUGUI>();

            menu.equipmentWidget = Widget(menuObject, "EquipmentWidget", slotPrefab, item, dragging, info);
            menu.inventoryWidget = Widget(menuObject, "InventoryWidget", slotPrefab, item, dragging, info);
            menuObject.SetActive(false);

            var button = Child(root.gameObject, "InventoryButton").AddComponent<Button>();
            button.onClick.AddListener(menu.Show);
            button.onClick.AddListener(menu.Initialize);
        }

        private static InventoryWidget Widget(GameObject menu, string name, GameObject slotPrefab, InventoryItemWidget itemPrefab, RectTransform dragging, ItemInfoWidget info)
        {
            var widgetObject = Child(menu, name);
            var widget = widgetObject.AddComponent<InventoryWidget>();
            widget.slotPrefab = slotPrefab.GetComponent<InventorySlotWidget>();
            widget.itemPrefab = itemPrefab;
            widget.slotsContainer = widgetObject.transform;
            widget.draggingItemTransform = dragging;
            widget.itemInfoWidget = info;
            return widget;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
