using Zaltanix.IdleMarket.Boosters;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers a video for a booster; PopupsSystem sets which booster before showing it.
    /// </summary>
    public class WatchVideoForBoosterPopup : MarketPopup
    {
        public BoosterType BoosterType { get; private set; }

        public void SetBoosterType(BoosterType type)
        {
            BoosterType = type;
        }
    }
}
