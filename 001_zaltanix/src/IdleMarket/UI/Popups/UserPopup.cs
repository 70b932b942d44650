namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// The player's account.
    /// </summary>
    public class UserPopup : MarketPopup
    {
    }
}
