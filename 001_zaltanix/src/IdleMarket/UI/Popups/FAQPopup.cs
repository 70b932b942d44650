namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// The frequently asked questions.
    /// </summary>
    public class FAQPopup : MarketPopup
    {
    }
}
