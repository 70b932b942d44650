using System;
using Zaltanix.IdleMarket.Generators;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI
{
    public class GeneratorWidget : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private Text _textLevel;
        [SerializeField] private Text _textPrice;
        [SerializeField] private Text _textProduction;
        
        #endregion

        #region Public

        public void SetLevel(int level)
        {
            _textLevel.text = "LVL: " + level;
        }

        public void SetPrice(double price)
        {
            // The "C" format uses the current culture's currency symbol and decimals.
            // Convert.ToDecimal throws OverflowException for values beyond decimal's range, about
            // 7.9e28.
            _textPrice.text = string.Format("{0:C}", Convert.ToDecimal(price));
        }

        public void SetProduction(double production)
        {
            // Formats the same way as the price, with "/s" appended, for example "$1.50/s" in an
            // en-US culture.
            _textProduction.text = string.Format("{0:C}", Convert.ToDecimal(production)) + "/s";
        }

        #endregion
    }
}
