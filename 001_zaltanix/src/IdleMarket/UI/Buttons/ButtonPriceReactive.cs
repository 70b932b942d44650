using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    /// <summary>
    /// The price shown on a buy button: the button it sits on takes input only while the market's
    /// money covers requiredPrice (checked on each Refresh); at the maximum level the label shows
    /// the max text and the button takes no input.
    /// </summary>
    public class ButtonPriceReactive : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private string _maxReachedKey = "MAX";

        [Inject] protected MarketSystem MarketSystem { get; private set; }

        private double _requiredPrice;
        private bool _isMaxReached;

        public double requiredPrice
        {
            get { return _requiredPrice; }
            set
            {
                _requiredPrice = value;
                if (!_isMaxReached) _priceLabel.text = value.ToShortUnitWithUnits();
            }
        }

        public bool interactable
        {
            get { return GetComponent<Button>().interactable; }
            set { GetComponent<Button>().interactable = value; }
        }

        public void Refresh()
        {
            if (_isMaxReached) return;
            interactable = MarketSystem.GetMoney() >= _requiredPrice;
        }

        public void ShowAsNormal()
        {
            _isMaxReached = false;
            _priceLabel.text = _requiredPrice.ToShortUnitWithUnits();
        }

        public void ShowAsMaxReached()
        {
            _isMaxReached = true;
            _priceLabel.text = Language.Get(_maxReachedKey, "UI");
            interactable = false;
        }
    }
}
