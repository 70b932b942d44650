using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Asks the player to update when the server refuses the client's version; shows the app
    /// version.
    /// </summary>
    public class NewVersionPopup : MarketPopup
    {
        [SerializeField] private TextMeshProUGUI _versionLabel;

        public string Version
        {
            get { return _versionLabel.text; }
            set { _versionLabel.text = value; }
        }
    }
}
