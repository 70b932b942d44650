/*
 * Shows one sale on a market button. SetSale stores the dynamic and static sale models and calls
 * RefreshData, which loads the icon and then refreshes the timer. RefreshTimer can also be called
 * on its own; it subtracts the server timestamp from the sale's end time, writes the result to the
 * label and deactivates the button once no time remains.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.UI.Sales;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    public class SaleButton : MarketButton
    {
        [Inject] private UISystem _uiSystem = null;
        [Inject] private IAssetProvider _assetProvider = null;
        [Inject] private ServerTimeController _serverTimeController = null;

        [SerializeField] Image _icon = null;
        [SerializeField] TextMeshProUGUI _timeLeftLabel = null;

        private Core.Game.Base.Model.Sales.SaleDynamicModel _saleModel = null;
        private SaleInfoStaticModel _saleInfoModel = null;

        public void SetSale(Core.Game.Base.Model.Sales.SaleDynamicModel sale, SaleInfoStaticModel infoSale)
        {
            _saleModel = sale;
            _saleInfoModel = infoSale;

            RefreshData();
        }

        private void RefreshData()
        {
            // The icon depends on the static model and the timer on the dynamic one, so with
            // either missing nothing is updated here.
            if (_saleModel != null && _saleInfoModel != null)
            {
                // The sprite name is built from the popup colour, so a popup_color of red loads
                // icon_sale_red.
                _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_sale_" + _saleInfoModel.popup_color);
                RefreshTimer();
            }
        }

        public void RefreshTimer()
        {
            if (_saleModel != null)
            {
                // Example: end_time 1000 and a server timestamp of 940 give 60 left; at 1000 or
                // later the result is zero or negative and the button is deactivated.
                int timeLeft = _saleModel.end_time - _serverTimeController.GetServerTimestamp();

                if (timeLeft <= 0)
                {
                    this.gameObject.SetActive(false);
                }
                _timeLeftLabel.text = Core.Game.Utils.ExtensionMethods.DateTimeExtensions.ToDateTime(timeLeft).ToLongTimeString();
            }
        }
    }
}
