/*
 * Renders one store offer from an in-app template and starts its purchase. SetInApp stores the
 * template, and Refresh draws it: the first reward's amount, an optional featured frame, the icon
 * and a price. BuyInApp shows a waiting popup and passes the template to InAppSystem under the
 * "SHOP" origin. The result comes back in OnInAppPurchaseFinished, where a success plays a gem
 * animation sized by the first reward's amount. Refresh and BuyInApp do nothing until a template
 * has been set.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.calls;
using zaltanix.corebase;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.inapp;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class ShopInAppWidget : MonoBehaviour
    {
        [Inject] private DiContainer _zenject;
        [Inject] private MarketGameStaticModel _marketGameStaticModel;
        [Inject] private InAppSystem _inAppSystem;
        [Inject] private NativeInAppSystem _nativeInAppSystem;
        [Inject] protected UISystem _uiSystem;
        [Inject] private IColorLibrary _colorLibrary;
        [Inject] private IAssetProvider _assetProvider;

        public CanvasGroup Content;

        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _featuredFrame;
        [SerializeField] private TextMeshProUGUI _featuredLabel;

        private InAppStaticModel _inAppStaticModel;

        /// <summary>
        /// Only stores the template; Refresh must follow for the card to change.
        /// </summary>
        public void SetInApp(InAppStaticModel inApp)
        {
            _inAppStaticModel = inApp;
        }

        public void Refresh()
        {
            if (_inAppStaticModel != null)
            {
                // Only the reward at index 0 is displayed, so a bundle's further rewards do not
                // appear on the card.
                SetData(_inAppStaticModel.GetResourceType(0), _inAppStaticModel.GetResourceAmount(0), _inAppStaticModel.featured);
            }
        }

        public void BuyInApp()
        {
            if (_inAppStaticModel != null)
            {
                _uiSystem.Popups.ShowWaitingServerResponsePopup();
                _inAppSystem.Purchase(_inAppStaticModel, "SHOP", new OnPurchaseEnds(OnInAppPurchaseFinished));
            }
        }

        private void SetData(string resourceId, int amount, string featured)
        {
            _amountLabel.text = amount.ToDotSeparated("N0");

            // The featured value is both the color key in the color library and the localization
            // key for the banner text. A null or empty value hides the frame.
            if (!string.IsNullOrEmpty(featured))
            {
                _featuredFrame.gameObject.SetActive(true);
                _featuredFrame.color = _colorLibrary.GetAssociatedColor(featured);
                _featuredLabel.text = Language.Get(featured, "UI");
            }
            else
            {
                _featuredFrame.gameObject.SetActive(false);
            }
            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(_inAppStaticModel.icon, false, CleanType.sprite);
            SetPrice();
        }

        private void SetPrice()
        {
            NativeInApp nativeInApp = null;
            string priceString;

            // The store's localized price is used when the sku is known. Otherwise the template's
            // pseudoprice is shown with a "$" suffix, so 5 becomes "5$". A zero value on either
            // side shows the localized free text.
            if (_nativeInAppSystem.nativeInApps.TryGetValue(_inAppStaticModel.sku, out nativeInApp))
            {
                priceString = nativeInApp.priceValue != 0 ? nativeInApp.price : Language.Get("UI_SHOP_FREE", "UI");
            }
            else
            {
                priceString = (_inAppStaticModel.pseudoprice != 0) ? _inAppStaticModel.pseudoprice + "$" : Language.Get("UI_SHOP_FREE", "UI");
            }

            _priceLabel.text = priceString;
        }
        private void OnInAppPurchaseFinished(CallInApp call)
        {
            _uiSystem.Popups.HideCurrentPopup();

            // Result 1 plays the gem effects and result 2 the delayed error popup. Results -1 and
            // 0, and any other value, only close the waiting popup.
            switch (call.result)
            {
                case -1:
                case 0:
                    break;
                case 2:
                    {
                        OnPurchaseError();
                    }
                    break;
                case 1:
                    {
                        // The animated gem count is the first reward's amount taken from the
                        // template, not a value returned by the purchase call.
                        int newGems = _inAppStaticModel.GetResourceAmount(0);
                        ShowFlyingGems(newGems);
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnPurchaseError()
        {
            // Hides the current popup after 0.1 s and shows the error popup 0.1 s later, in a
            // sequence tagged "UI".
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.AppendInterval(0.1f);

            sequence.AppendCallback(() =>
            {
                _uiSystem.Popups.HideCurrentPopup();
            });

            sequence.AppendInterval(0.1f);

            sequence.AppendCallback(() =>
            {
                _uiSystem.Popups.ShowErrorPopup();
            });

            sequence.Play();
        }

        private void ShowFlyingGems(int gemsAmount)
        {
            // Plays the burst first, then the animated gem gain, passing Vector2.zero as its
            // position argument.
            _uiSystem.Effects.ShowGemsExplosion();
            _uiSystem.Effects.AddGemsAnimated(gemsAmount, Vector2.zero);
        }
    }
}
