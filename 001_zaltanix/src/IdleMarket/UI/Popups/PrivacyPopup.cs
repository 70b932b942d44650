namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// The privacy policy.
    /// </summary>
    public class PrivacyPopup : MarketPopup
    {
    }
}
