using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Sliders
{
    /// <summary>
    /// The market's UI slider: a Slider whose value the rows set to a progress between 0 and 1.
    /// </summary>
    public class MarketSlider : Slider
    {
    }
}
