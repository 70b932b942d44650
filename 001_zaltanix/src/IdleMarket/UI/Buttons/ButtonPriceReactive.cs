using Zaltanix.IdleMarket.Market;
using zaltanix.corebase.user;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    /// <summary>
    /// A price shown on a buy button: the button can be pressed while the player holds the price
    /// in its currency (the market's money, or the user's gems), and shows the max state once
    /// nothing more can be bought.
    /// </summary>
    public class ButtonPriceReactive : MonoBehaviour
    {
        public enum ECurrency { MONEY, GEMS }

        [Inject] private MarketSystem _marketSystem;
        [Inject(Id = "localplayer")] private UserModel _userModel;

        [SerializeField] private ECurrency _currency;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private Button _button;

        private double _requiredPrice;
        private bool _maxReached;

        /// <summary>Setting the price refreshes the label and whether the button can be pressed.</summary>
        public double requiredPrice
        {
            get { return _requiredPrice; }
            set
            {
                _requiredPrice = value;
                Refresh();
            }
        }

        public bool interactable { get; private set; }

        public void ShowAsNormal()
        {
            _maxReached = false;
            Refresh();
        }

        public void ShowAsMaxReached()
        {
            _maxReached = true;
            Refresh();
        }

        /// <summary>Reacts to the player's money or gems as they change.</summary>
        private void Update()
        {
            Refresh();
        }

        public void Refresh()
        {
            interactable = !_maxReached && GetAvailable() >= _requiredPrice;
            if (_priceLabel != null)
            {
                _priceLabel.text = _maxReached ? Language.Get("UI_MAX", "UI") : ((long)_requiredPrice).ToString();
            }
            if (_button != null)
            {
                _button.interactable = interactable;
            }
        }

        private double GetAvailable()
        {
            if (_currency == ECurrency.GEMS)
            {
                return _userModel != null && _userModel.resources.TryGetValue("gems", out var gems) ? gems.Value : 0;
            }
            return _marketSystem != null ? _marketSystem.GetMoney() : 0;
        }
    }
}
