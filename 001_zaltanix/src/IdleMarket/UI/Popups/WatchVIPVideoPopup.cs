namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers a video for the VIP car's reward; PopupsSystem shows and hides it.
    /// </summary>
    public class WatchVIPVideoPopup : MarketPopup
    {
    }
}
