using TMPro;

using UnityEngine;

using zaltanix.corebase;

namespace zaltanix.game.ui
{
    /// <summary>
    /// The item info panel an inventory's item widget opens on a click: the item's template, level
    /// and quantity.
    /// </summary>
    public class ItemInfoWidget : MonoBehaviour
    {
        public TMP_Text nameLabel;
        public TMP_Text levelLabel;
        public TMP_Text quantityLabel;

        public Item item { get; private set; }

        public void SetItem(Item newItem)
        {
            this.item = newItem;
            this.nameLabel.text = this.item.Template.id;
            this.levelLabel.text = this.item.Level.ToString();
            this.quantityLabel.text = this.item.Quantity.ToString();
        }

        public void Enable()
        {
            this.gameObject.SetActive(true);
        }
    }
}
