using UnityEngine;

namespace zaltanix.game.ui
{
    /// <summary>
    /// A drop target of the inventory menu: an item widget dropped on it is removed from its
    /// inventory (InventoryItemWidget.OnEndDrag).
    /// </summary>
    public class RemoveItemSlotWidget : MonoBehaviour
    {
    }
}
