using System;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public class GeneratorWidget : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private Text _textLevel;
        [SerializeField] private Text _textPrice;
        [SerializeField] private Text _textProduction;
        [SerializeField] private GameObject _hireButton;
        
        #endregion

        [Inject] private MarketSystem _marketSystem;

        private string _zone;

        #region Public

        /// <summary>The zone the buttons act on; the hire button shows only where the zone has employees.</summary>
        public void SetZone(string zone, bool hasEmployees)
        {
            _zone = zone;
            if (_hireButton != null)
            {
                _hireButton.SetActive(hasEmployees);
            }
        }

        /// <summary>The build/upgrade button: builds the zone at level 0, else levels it up.</summary>
        public void OnBuildButtonClicked()
        {
            _marketSystem.LevelUpGenerator(_zone);
        }

        public void OnHireButtonClicked()
        {
            _marketSystem.BuyEmployeeToGenerator(_zone);
        }

        public void SetLevel(int level)
        {
            _textLevel.text = "LVL: " + level;
        }

        public void SetPrice(double price)
        {
            // The "C" format uses the current culture's currency symbol and decimals. Values
            // beyond decimal's range, about 7.9e28, are formatted from the double itself.
            _textPrice.text = FormatCurrency(price);
        }

        public void SetProduction(double production)
        {
            // Formats the same way as the price, with "/s" appended, for example "$1.50/s" in an
            // en-US culture.
            _textProduction.text = FormatCurrency(production) + "/s";
        }

        private static string FormatCurrency(double value)
        {
            try
            {
                return string.Format("{0:C}", Convert.ToDecimal(value));
            }
            catch (OverflowException)
            {
                return string.Format("{0:C}", value);
            }
        }

        #endregion
    }
}
