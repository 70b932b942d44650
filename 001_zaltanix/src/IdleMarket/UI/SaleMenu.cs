/*
 * Shows one sale offer in a menu and runs its purchase. SetSale stores the sale's dynamic model,
 * and SetData resolves its sale info and in-app static models, then fills the title, card, gems,
 * research, time-left and price widgets. The buy button asks the sales system to purchase by sale
 * id behind a waiting popup. On success the sale is dropped from the player model and the
 * warehouse, and the menu closes; on failure an error popup replaces the waiting one. Card
 * particles start once the show animation completes and stop when hiding begins.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Model.ResourceElements.Researches;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Sales;
using Zaltanix.IdleMarket.UI.Widgets;
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using zaltanix.inapp;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public class SaleMenu : MarketMenu
    {
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IColorLibrary  _colorLibrary;
        [Inject] private MarketGameStaticModel _gameStaticModel;
        
        [Inject] private SalesSystem _salesSystem;
        [Inject] private NativeInAppSystem _nativeInAppSystem;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private UISystem _uiSystem;

        /// <summary>
        /// Resolved from the binding registered under the id "localplayer".
        /// </summary>
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<ISale> _salesWarehouse;
        [Inject] private PremiumResearchController _researchController;
        
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _valueLabel;
        [SerializeField] private TextMeshProUGUI _cardTitleLabel;
        [SerializeField] private TextMeshProUGUI _cardSubtitleLabel;
        [SerializeField] private TextMeshProUGUI _cardTypeLabel;
        [SerializeField] private Image           _cardImage;
        [SerializeField] private ParticleSystem[] _cardParticles;
        [SerializeField] private EpicResearchView[] _epicResearchViews;
        [SerializeField] private TextMeshProUGUI _gemsLabel;
        [SerializeField] private TextMeshProUGUI _timeLeftLabel;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private MarketButton    _buyButton;
        
        [SerializeField] private CanvasGroup _headerArea;
        [SerializeField] private CanvasGroup _contentArea;
        
        /// <summary>
        /// Set by SetSale; the two static models below are derived from it in SetData and stay null
        /// until then.
        /// </summary>
        private SaleDynamicModel _saleDynamicModel;
        private SaleInfoStaticModel _saleInfoStaticModel;
        private InAppStaticModel _inAppStaticModel;
        
        /// <summary>
        /// A null model leaves the previous contents in place.
        /// </summary>
        public void SetSale(SaleDynamicModel newSaleDynamicModel)
        {
            _saleDynamicModel = newSaleDynamicModel;
            SetData();
        }

        protected void SetData()
        {
            if(_saleDynamicModel == null)
                return;
            // Both static models are looked up first because SetCard, SetResearches, SetPrice and
            // the buy handlers read these fields.
            _saleInfoStaticModel = _gameStaticModel.GetSaleInfo(_saleDynamicModel.id);
            _inAppStaticModel = _gameStaticModel.GetInApp(_saleDynamicModel.in_app);

            // popup_color picks the title key, e.g. 2 gives "UI_SALE_TITLE_2".
            _titleLabel.text = Language.Get($"UI_SALE_TITLE_{_saleInfoStaticModel.popup_color}", "UI");
            _valueLabel.text = string.Format(Language.Get("UI_SALE_VALUE", "UI"), _saleInfoStaticModel.x_value);

            SetCard(_saleInfoStaticModel.popup_color);
            
            // E.g. a GAMES amount of 500 shows "+500 " followed by the localized gems word.
            _gemsLabel.text = "+" + _inAppStaticModel.GetResourceAmount(ResourceType.GAMES) + " " + Language.Get("gems", "RESOURCES");

            SetResearches();
            
            // Fills the time-left label right away instead of waiting for a later Refresh.
            Refresh();
            SetPrice();
        }

        /// <summary>
        /// Prefers the store price of the native in-app found under the sku, else the static
        /// pseudoprice with a "$" suffix, e.g. 5 shows "5$"; a zero price shows the free text in
        /// either branch.
        /// </summary>
        private void SetPrice()
        {
            NativeInApp nInApp = null;
            string priceStr;
            if (_nativeInAppSystem.nativeInApps.TryGetValue(_inAppStaticModel.sku, out nInApp))
            {
                priceStr = nInApp.priceValue != 0 ? nInApp.price : Language.Get("UI_SHOP_FREE", "UI");
            }
            else
            {
                priceStr = _inAppStaticModel.pseudoprice != 0 ? _inAppStaticModel.pseudoprice + "$" : Language.Get("UI_SHOP_FREE", "UI");
            }
            _priceLabel.text = priceStr;
        }

        protected override void Refresh()
        {
            if(_saleDynamicModel == null)
                return;
            // Remaining time is end_time minus the current server timestamp.
            var time = _saleDynamicModel.end_time - _serverTimeController.GetServerTimestamp();
            _timeLeftLabel.text = string.Format(Language.Get("UI_EXPIRES_IN", "UI"), time.ToDateTime().ToLongTimeString());
        }

        /// <summary>
        /// Pairs each view with the card at the same index: two card_ids and three views show views
        /// 0 and 1 and hide view 2.
        /// </summary>
        private void SetResearches()
        {
            if(_saleInfoStaticModel == null)
                return;
            for(int i = 0; i < _epicResearchViews.Length; i++)
            {
                var view = _epicResearchViews[i];
                if(_saleInfoStaticModel.card_ids.Length > i)
                {
                    var researchId = _saleInfoStaticModel.card_ids[i];
                    // card_amounts is read at the card_ids index, so it needs at least as many
                    // entries as card_ids.
                    var amount    = _saleInfoStaticModel.card_amounts[i];
                    view.gameObject.SetActive(true);
                    view.RefreshData(_gameStaticModel.GetResearch(researchId), amount);
                }
                else
                {
                    view.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// type selects assets by suffix, e.g. 2 uses "ColorCardTextTitle2" and sprite
        /// "icon_premium_card_2"; only the subtitle text is shared by every type.
        /// </summary>
        private void SetCard(int type)
        {
            var type1 = _colorLibrary.GetAssociatedColor($"ColorCardTextTitle{type}");
            var type2 = _colorLibrary.GetAssociatedColor($"ColorCardTextSubtitle{type}");
            var type3 = _colorLibrary.GetAssociatedColor($"ColorCardTextType{type}");

            _cardImage.sprite = _assetProvider.ProvideResourceByName<Sprite>($"icon_premium_card_{type}");
            
            _cardTitleLabel.text    = Language.Get($"UI_CARD_TITLE_{type}", "UI");
            _cardTitleLabel.color = type1;
            _cardSubtitleLabel.text = Language.Get($"UI_SALE_EXCLUSIVE_CARD", "UI");
            _cardSubtitleLabel.color  = type2;
            _cardTypeLabel.text     = Language.Get($"UI_CARD_TYPE_{type}", "UI");
            _cardTypeLabel.color  = type3;
            
        }

        private void StopCardParticles()
        {
            // Deactivating all of them first leaves only the one PlayCardParticles picks active.
            foreach (var particle in _cardParticles)
            {
                particle.gameObject.SetActive(false);
            }
        }

        private void PlayCardParticles()
        {
            if (_saleInfoStaticModel != null)
            {
                // Clamps popup_color to a valid index, e.g. 5 with three particle systems plays
                // index 2.
                var type = Mathf.Clamp(_saleInfoStaticModel.popup_color, 0, _cardParticles.Length-1);
                StopCardParticles();
                _cardParticles[type].gameObject.SetActive(true);
                _cardParticles[type].Play();
            }
        }

        protected override Sequence HideAnimatedInternal(float duration = 0.2F)
        {
            StopCardParticles();
            return UIAnimations.HideMenu(_headerArea, new []{_contentArea}, duration);
        }

        protected override Sequence ShowAnimatedInternal(float duration = 0.2F)
        {
            // Particles start only after the show sequence completes.
            return UIAnimations.ShowMenu(_headerArea, new[] {_contentArea}, duration)
                .OnComplete(PlayCardParticles);
        }

        protected override void SubscribeToEventsInternal()
        {
            // UnSubscribeToEventsInternal removes this same method reference, so the two must stay
            // matched.
            _buyButton.onClick.AddListener(OnBuyButtonClick);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _buyButton.onClick.RemoveListener(OnBuyButtonClick);
        }


        private void OnBuyButtonClick()
        {
            // _inAppStaticModel is only set in SetData, so clicks before a sale is shown do
            // nothing.
            if(_inAppStaticModel == null)
                return;

            // Stays up until OnPurchaseSuccess or OnPurchaseError hides it.
            _uiSystem.Popups.ShowWaitingServerResponsePopup();
            _salesSystem.Purchase(_saleDynamicModel.id, OnPurchaseSuccess, OnPurchaseError);
        }

        private void OnPurchaseSuccess(CallPurchaseSale call)
        {
            var gemsAmount = _inAppStaticModel.GetResourceAmount(ResourceType.GAMES);
            
            _uiSystem.Popups.HideCurrentPopup();
            
            // Removes the sale by id from both the player model and the sales warehouse.
            _gameDynamicModel.RemoveSale(_saleDynamicModel.id);
            _salesWarehouse.Unregister(_saleDynamicModel.id);
            _researchController.RefreshAll();

            ShowFlyingGems(gemsAmount);
            _uiSystem.HideCurrentMenu();
        }

        private void OnPurchaseError()
        {
            // Hides the waiting popup after 0.1 s and shows the error popup 0.1 s later; the "UI"
            // id tags the sequence for DOTween calls by id.
            Sequence s = DOTween.Sequence();
            s.SetId("UI");
            s.AppendInterval(0.1F);
            s.AppendCallback(() =>
            {
                _uiSystem.Popups.HideCurrentPopup();
            });
            s.AppendInterval(0.1F);
            s.AppendCallback(() =>
            {
                _uiSystem.Popups.ShowErrorPopup();
            });
            s.Play();
        }

        private void ShowFlyingGems(int gemsAmount)
        {
            _uiSystem.Effects.ShowGemsExplosion();
            _uiSystem.Effects.AddGemsAnimated(gemsAmount, Vector2.zero);
        }
    }
}
