using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    /// <summary>
    /// The market's UI button: a Button whose onClick and interactable the menus and popups use;
    /// the HUD buttons (booster, sale) derive from it.
    /// </summary>
    public class MarketButton : Button
    {
    }
}
