namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Shown while a server call is running; the caller hides it when the answer comes.
    /// </summary>
    public class WaitingServerResponsePopup : MarketPopup
    {
    }
}
