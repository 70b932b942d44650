/*
 * Drives a draggable UI widget for one inventory item sitting in a slot. It shows the item's
 * quantity, opens the inventory's item info panel on left click, and while dragged moves under the
 * inventory widget's dragging transform and follows the pointer. On drop it asks the item system
 * to move, swap or remove the item, and only on success updates the slot widgets; otherwise it
 * snaps back into its slot. SetInventoryWidget and SetSlot, usually through
 * InventorySlotWidget.SetItem, must run before clicks or drags.
 */
using zaltanix.corebase;
using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace zaltanix.game.ui
{

    public class InventoryItemWidget : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IDragHandler, IEndDragHandler
    {
        public Image icon;

        public TMP_Text quantityLabel;

        public Item item { get; private set; }

        public InventorySlotWidget slot { get; private set; }

        /// <summary>
        /// Cached in Awake; _pointerOffset is set on each left press and used while dragging.
        /// </summary>
        private RectTransform _rectTransform;
        private CanvasGroup _canvasGroup;
        private Vector2 _pointerOffset;

        private GameObject _oldSlot;

        private InventoryWidget _inventoryWidget;

        void Awake()
        {
            this._rectTransform = GetComponent<RectTransform>();
            this._canvasGroup = GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Clears the item and inventory widget, so both must be set again after the object is
        /// re-enabled before a click, drag or Refresh.
        /// </summary>
        void OnDisable()
        {
            this.item = null;
            this._inventoryWidget = null;
        }

        public void Enable()
        {
            this.gameObject.SetActive(true);
        }

        public void Disable()
        {
            this.item = null;
            this.gameObject.SetActive(false);
        }

        public void SetItem(Item newItem)
        {
            this.item = newItem;
            Refresh();
        }

        public void SetInventoryWidget(InventoryWidget inventoryWidget)
        {
            this._inventoryWidget = inventoryWidget;
        }

        /// <summary>
        /// Assigning a slot also snaps the widget back into it.
        /// </summary>
        public void SetSlot(InventorySlotWidget newSlot)
        {
            this.slot = newSlot;
            ResetPosition();
        }

        /// <summary>
        /// Reads the quantity from item.Data, so an item must be set first.
        /// </summary>
        public void Refresh()
        {
            this.quantityLabel.text = this.item.Data.quantity.ToString();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                ItemInfoWidget itemInfoWidget = this._inventoryWidget.itemInfoWidget;
                itemInfoWidget.SetItem(this.item);
                itemInfoWidget.Enable();
            }

        }

        /// <summary>
        /// Stores where the press landed in the widget's own local space, so the drag keeps that
        /// grab point instead of centering the widget under the pointer.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData) // for drag
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position, eventData.pressEventCamera, out _pointerOffset);
                _oldSlot = this.transform.parent.gameObject;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (_rectTransform == null)
                return;

            if (eventData.button == PointerEventData.InputButton.Left)
            {
                // Each drag event moves the widget under the dragging transform and to the end of
                // its siblings so it draws on top. Turning off raycast blocking lets the slot
                // underneath become eventData.pointerEnter for OnEndDrag.
                _rectTransform.SetAsLastSibling();
                transform.SetParent(this._inventoryWidget.draggingItemTransform);
                _canvasGroup.blocksRaycasts = false;

                Vector2 localPointerPosition;
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(this._inventoryWidget.draggingItemTransform, Input.mousePosition, eventData.pressEventCamera, out localPointerPosition))
                {
                    // Subtracting the grab offset: pressed 10 units right of the pivot with the
                    // pointer at (100, 50) gives a local position of (90, 50).
                    _rectTransform.localPosition = localPointerPosition - _pointerOffset;
                }
            }
        }

        /// <summary>
        /// Raycasts are restored first. A slot that accepts the item leads to TrySwapItems, a
        /// remove slot to RemoveItem, and anything else, including a slot that refuses the item, to
        /// ResetPosition.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            _canvasGroup.blocksRaycasts = true;

            InventorySlotWidget newSlot = null;
            if (eventData.pointerEnter != null)
            {
                newSlot = eventData.pointerEnter.GetComponent<InventorySlotWidget>();
                if (newSlot != null && newSlot.CanStoreItem(this.item))
                {
                    TrySwapItems(newSlot);
                }
                else if (eventData.pointerEnter.GetComponent<RemoveItemSlotWidget>())
                {
                    RemoveItem();
                }
                else
                {
                    ResetPosition();
                }
            }
            else
            {
                ResetPosition();
            }
        }

        /// <summary>
        /// Dropping onto the same item just resets. Otherwise the item system's MoveOrSwap is
        /// called with both inventory ids and slot ids, and the widgets change only if it returns
        /// ErrorCodes.ItemsNone; on any other code the error is logged and the widget snaps back.
        /// </summary>
        void TrySwapItems(InventorySlotWidget newSlot)
        {
            Item item1 = this.item;
            if (newSlot.itemWidget != null) // occupied slot
            {
                Item item2 = newSlot.itemWidget.item;
                bool canStack = item1.Template.id == item2.Template.id;

                if (item1.Equals(item2))
                {
                    ResetPosition();
                }
                else
                {
                    // item on slot are different
                    // apply for unity
                    string inventoryId1 = this.slot.inventoryWidget.inventory.Id;
                    string inventoryId2 = newSlot.inventoryWidget.inventory.Id;
                    int error = this._inventoryWidget.itemSystem.MoveOrSwap(inventoryId1, this.slot.slotId, inventoryId2, newSlot.slotId);
                    if (error != ErrorCodes.ItemsNone)
                    {
                        Debug.LogError("errorCode: " + error);

                        ResetPosition();
                    }
                    else
                    {
                        this.slot.SwapItems(newSlot);
                    }
                }
            }
            else // unoccupied slot
            {
                // try to transfer in backend
                // apply for unity
                string inventoryId1 = this.slot.inventoryWidget.inventory.Id;
                string inventoryId2 = newSlot.inventoryWidget.inventory.Id;
                int error = this._inventoryWidget.itemSystem.MoveOrSwap(inventoryId1, this.slot.slotId, inventoryId2, newSlot.slotId);
                if (error != ErrorCodes.ItemsNone)
                {
                    Debug.LogError("errorCode: " + error);

                    ResetPosition();
                }
                else
                {
                    // The old slot is captured first because newSlot.SetItem calls SetSlot, which
                    // changes this.slot.
                    InventorySlotWidget oldSlot = this.slot;
                    newSlot.SetItem(this);
                    oldSlot.SetItem(null);
                }
            }
        }

        /// <summary>
        /// Removes the item's whole quantity from its slot in the item system, empties the slot
        /// widget, then destroys this widget.
        /// </summary>
        void RemoveItem()
        {
            string inventoryId = this.slot.inventoryWidget.inventory.Id;
            this._inventoryWidget.itemSystem.Remove(inventoryId, this.slot.slotId, item.Quantity);
            this.slot.SetItem(null);
            Free();
        }

        /// <summary>
        /// Reparents into the current slot with unit scale and zero local position, centering the
        /// widget on the slot's pivot; slot must be set.
        /// </summary>
        public void ResetPosition()
        {
            this._rectTransform.SetParent(this.slot.transform);
            this._rectTransform.localScale = Vector3.one;

            this._rectTransform.localPosition = Vector3.zero;
        }

        public void Free()
        {
            Destroy(gameObject);
        }
    }
}
