namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Introduces the big-number units once the money reaches them; shown a single time.
    /// </summary>
    public class QuantitiesPopup : MarketPopup
    {
        public bool HasBeenShownBefore { get; set; }
    }
}
