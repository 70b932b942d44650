/*
 * Drives one premium research card. A research id resolves to its static template and, if the
 * local player owns it, to the player's dynamic entry; level, progress, price, colors and
 * description are drawn from these two. Callers set the research with SetResearch and then call
 * RefreshVisuals, and every public entry point does nothing until a template has been found. An
 * upgrade click takes one of two purchase paths, picked by the template's is_in_app flag: a server
 * level-up call paid with an in-game premium resource, or a store purchase through InAppSystem.
 * Both paths show a waiting popup first and re-read the models when they succeed.
 */
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.inapp;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using zaltanix.corebase;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchWidget : MonoBehaviour
    {
        [Inject] private IColorLibrary _colorLibrary;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private MarketGameStaticModel _marketGameStaticModel;
        /// <summary>
        /// Bound under the "localplayer" id; its premiumResearches dictionary is the only source
        /// this widget uses for ownership and level.
        /// </summary>
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _marketGameDynamicModel;
        [Inject] private DiContainer _zenject;
        [Inject] private InAppSystem _inAppSystem;
        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private IAnalyticsProvider _analyticsProvider;
        [Inject] private PremiumResearchController _researchController;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private NativeInAppSystem _nativeInAppSystem;
        [Inject] private UISystem _uiSystem;

        [SerializeField] private TextMeshProUGUI _levelLabel;
        [SerializeField] private Image _levelBackground;
        [SerializeField] private TextMeshProUGUI _levelValueLabel;
        [SerializeField] private TextMeshProUGUI _progressLabel;
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descLabel;
        [SerializeField] private Image _icon;
        [SerializeField] private Slider _slider;
        [SerializeField] private ParticleSystem _sliderParticle;
        [SerializeField] private ParticleSystem _completedParticle;

        [SerializeField] private ButtonPriceReactive _priceReactive;
        [SerializeField] private MarketButton _upgradeButton;
        [SerializeField] private TextMeshProUGUI _priceTitleLabel;
        [SerializeField] private TextMeshProUGUI _priceValueLabel;
        [SerializeField] private GameObject _inGameInfo;
        [SerializeField] private GameObject _inAppInfo;
        [SerializeField] private TextMeshProUGUI _priceValueInAppLabel;

        [SerializeField] private GameObject _completedObject;
        [SerializeField] private GameObject _inProgressObject;

        /// <summary>
        /// _staticModel is null when SetStaticModel found no template. _dynamicModel is null while
        /// the research is not owned, and the methods below treat that null as level 0.
        /// </summary>
        private PremiumResearchStaticModel _staticModel;
        private PremiumResearchDynamicModel _dynamicModel;
        /// <summary>
        /// Invoked only on the in-game level-up success path, after the widget has re-read its
        /// models.
        /// </summary>
        private Action _onPurchaseCompleted;

        public void SetPurchaseCallback(Action callback)
        {
            _onPurchaseCompleted = callback;
        }

        public void SetResearch(string id)
        {
            // When the id is not owned, _dynamicModel is cleared, so a card reused for a different
            // research does not keep an earlier owned level.
            if (_marketGameDynamicModel.premiumResearches.ContainsKey(id))
            {
                _dynamicModel = _marketGameDynamicModel.premiumResearches[id];
                SetStaticModel(_dynamicModel.templateId);
            }
            else
            {
                _dynamicModel = null;
                SetStaticModel(id);
            }
        }

        /// <summary>
        /// Rebuilds both models from the current static id, so a dynamic entry created by a
        /// purchase is picked up. Does nothing before a research has been set.
        /// </summary>
        public void RefreshModels()
        {
            if (_staticModel != null)
            {
                SetResearch(_staticModel.id);
            }
        }

        public void RefreshVisuals()
        {
            if (_staticModel != null)
            {
                // A research tied to a shop hides the whole card until that shop is built. The
                // value "none" means no shop and leaves the card's active state untouched.
                if (_staticModel.shop != "none")
                {
                    gameObject.SetActive(_marketSystem.IsShopBuilt(_staticModel.shop));
                }

                // Three states: not owned (grey, in progress), at or above max_level (completed),
                // or owned and still upgradable (gold, in progress).
                if (_dynamicModel == null)
                {
                    SetColorsAsNotPurchased();
                    SetAsInProgress();
                }
                else if (_dynamicModel.level >= _staticModel.max_level)
                {
                    SetAsCompleted();
                    SetColorsAsCompleted();
                }
                else
                {
                    SetAsInProgress();
                    SetColorsAsPurchased();
                }

                RefreshData();
            }
        }

        public void OnUpgradeButtonClick()
        {
            if (_staticModel != null)
            {
                Debug.Log("TRYING TO BUY id = " + _staticModel.id);

                PremiumResearchStaticModel.eResearchType type = _staticModel.type;

                // The template's is_in_app flag alone decides the payment path; the type read
                // above plays no part in the choice.
                if (_staticModel.is_in_app)
                {
                    BuyInApp();
                }
                else
                {
                    BuyInGame();
                }
            }
        }

        private void BuyInGame()
        {
            if (_staticModel != null)
            {
                var call = _zenject.Resolve<CallLevelUpPremium>();
                call.templateId = _staticModel.id;
                call.time = _serverTimeController.Time;
                // Not owning the research counts as level 0, so the first purchase reads the first
                // price.
                int currentLevel = _dynamicModel != null ? _dynamicModel.level : 0;

                // At max level no call is sent and no popup is shown, so a click on a completed
                // card does nothing.
                if (currentLevel != _staticModel.max_level)
                {
                    // The next level's price is indexed by the current level in the first price
                    // row; for example, level 2 reads prices[0][2]. It is captured before the
                    // call, so the analytics event reports the amount paid even though the level
                    // changes afterwards.
                    int resourceAmount = (int)_staticModel.prices[0][currentLevel];
                    string resourceId = _marketGameStaticModel.GetPremiumResourceId();

                    // Shown before the call and hidden in both the success and the failure
                    // callback, so each call closes its own waiting popup.
                    _uiSystem.Popups.ShowWaitingServerResponsePopup();

                    call.Call(
                        (CallBase a) =>
                        {
                            _uiSystem.Popups.HideCurrentPopup();

                            // The controller is refreshed first, and then SetResearch re-reads the
                            // model, so _dynamicModel now holds the raised level. The completion
                            // check below depends on this order.
                            _researchController.RefreshResearch(_staticModel.id);
                            SetResearch(_staticModel.id);
                            _onPurchaseCompleted.Invoke();

                            _sliderParticle.Play();
                            // The completion particle plays only on the purchase that lands
                            // exactly on max_level.
                            if (_dynamicModel.level == _staticModel.max_level)
                            {
                                _completedParticle.Play();
                            }

                            _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.ConsumeResource, "EPIC_CARDS", _staticModel.id, resourceAmount, resourceId));
                        },
                        (CallBase callObject) =>
                        {
                            // A failed call only logs the server error code; the models and
                            // visuals stay as they were.
                            _uiSystem.Popups.HideCurrentPopup();
                            Debug.LogError("ERROR LEVELING UP errorCode: " + callObject.errorCode);
                        }
                    );
                }
            }
        }

        private void BuyInApp()
        {
            if (_staticModel != null)
            {
                _uiSystem.Popups.ShowWaitingServerResponsePopup();
                // The template's in_app field names the store product, and the result arrives
                // asynchronously in OnInAppPurchaseFinished.
                InAppStaticModel inApp = _marketGameStaticModel.GetInApp(_staticModel.in_app);
                _inAppSystem.Purchase(inApp, "EPIC_CARDS", new OnPurchaseEnds(OnInAppPurchaseFinished));
            }
        }

        private void OnInAppPurchaseFinished(CallInApp call)
        {
            _uiSystem.Popups.HideCurrentPopup();

            // Result 1 refreshes the card and result 2 shows the error popup. Results -1 and 0,
            // and any other value, only close the waiting popup.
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
                        OnPurchaseSuccess();
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnPurchaseSuccess()
        {
            _uiSystem.Popups.HideCurrentPopup();
            // The models are re-read before RefreshVisuals, so a research bought for the first
            // time leaves the grey not-owned state.
            RefreshModels();
            RefreshVisuals();
            _researchController.RefreshResearch(_staticModel.id);
        }

        private void OnPurchaseError()
        {
            // Closes the current popup after 0.1 s and opens the error popup 0.1 s after that,
            // about 0.2 s after the failure. The sequence is tagged "UI" like the file's other
            // tweens.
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

        private void SetStaticModel(string templateID)
        {
            // A missing template is logged and leaves _staticModel null, which makes every public
            // method a no-op until another id is set.
            _staticModel = _marketGameStaticModel.GetResearch(templateID);

            if (_staticModel == null)
            {
                Debug.LogError("Static research doesn't exist: " + templateID);
            }
        }

        private void RefreshData()
        {
            if (_staticModel != null)
            {
                if (_dynamicModel == null)
                {
                    _slider.value = 0;
                    _progressLabel.text = "";
                    _levelValueLabel.text = "0";
                }
                else
                {
                    // The slider fill is level divided by max_level; for example, level 3 of 10
                    // gives 0.3, and a completed research fills the bar.
                    _slider.value = (float)_dynamicModel.level / (float)_staticModel.max_level;

                    int level = _dynamicModel.level;
                    float bonusPerLevel = _staticModel.bonus_per_level;

                    _progressLabel.text = GetProgressValue();
                    _levelValueLabel.text = _dynamicModel.level.ToString();
                }

                SetPrice();

                RefreshButtonColors();

                // The title key is the research id in upper case. The description key is the
                // research type plus "_DESC", so all researches of one type share a description
                // text.
                string title = _staticModel.id.ToUpper();
                _titleLabel.text = Language.Get(title, "RESEARCHES");

                string description = Language.Get(_staticModel.type.ToString() + "_DESC", "RESEARCHES");

                string shopName = "";
                if (_staticModel.shop != "none")
                {
                    shopName = Language.Get(_staticModel.shop, "SHOPS").ToLower();
                }

                // The description is a format string: {0} receives the per-level bonus from
                // GetDescriptionValue, and {1} receives the lower-cased shop name, which is empty
                // when the research has no shop.
                _descLabel.text = string.Format(description, GetDescriptionValue(), shopName);

                _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(_staticModel.icon, false, CleanType.sprite);
            }
        }

        private void SetPrice()
        {
            if (_staticModel != null)
            {
                // Only one of the two price panels is active at a time, and it matches the payment
                // path OnUpgradeButtonClick will take.
                if (_staticModel.is_in_app)
                {
                    _inGameInfo.SetActive(false);
                    _inAppInfo.SetActive(true);
                    SetInAppPrice();
                }
                else
                {
                    _inGameInfo.SetActive(true);
                    _inAppInfo.SetActive(false);

                    SetInGamePrice();
                }
            }
        }

        private void SetInGamePrice()
        {
            if (_dynamicModel == null)
            {
                // A research that is not owned shows the first price.
                _priceReactive.requiredPrice = _staticModel.prices[0][0];
            }
            else
            {
                // The level is clamped to the last price index, so a completed card still shows a
                // price; for example, with five prices and level 5 it reads index 4.
                int currentLevel = Mathf.Clamp(_dynamicModel.level, 0, _staticModel.prices[0].Length - 1);

                _priceReactive.requiredPrice = _staticModel.prices[0][currentLevel];
            }
        }

        private void SetInAppPrice()
        {
            NativeInApp nativeInApp = null;
            string priceString;

            InAppStaticModel inApp = _marketGameStaticModel.GetInApp(_staticModel.in_app);
            // The store's localized price is used when NativeInAppSystem knows the product's sku,
            // and a zero price value shows the localized free text instead.
            if (inApp != null && _nativeInAppSystem.nativeInApps.TryGetValue(inApp.sku, out nativeInApp))
            {
                priceString = nativeInApp.priceValue != 0 ? nativeInApp.price : Language.Get("UI_SHOP_FREE", "UI");
            }
            else
            {
                // Without store data, the configured pseudoprice is shown as a bare number. The
                // free text appears when the pseudoprice is zero or the in-app template is
                // missing.
                priceString = (inApp != null && inApp.pseudoprice != 0) ? inApp.pseudoprice.ToString() : Language.Get("UI_SHOP_FREE", "UI");
            }

            _priceValueInAppLabel.text = priceString;
        }

        private void SetAsCompleted()
        {
            _completedObject.SetActive(true);
            _inProgressObject.SetActive(false);
        }

        private void SetAsInProgress()
        {
            _completedObject.SetActive(false);
            _inProgressObject.SetActive(true);
        }

        /// <summary>
        /// Grey theme for a research that is not owned, with the black level background.
        /// </summary>
        private void SetColorsAsNotPurchased()
        {
            Color levelColor = _colorLibrary.GetAssociatedColor("researchGreyLabel");

            _levelLabel.color = levelColor;
            _levelValueLabel.color = levelColor;
            _titleLabel.color = levelColor;
            _levelBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gradient_black", false, CleanType.sprite);
            _progressLabel.color = levelColor;
            _titleLabel.color = levelColor;
            _descLabel.color = levelColor;
            _levelValueLabel.color = levelColor;
        }

        /// <summary>
        /// Owned but still upgradable: gold for the level label, title and progress, grey for the
        /// description, brown for the level value.
        /// </summary>
        private void SetColorsAsPurchased()
        {
            Color goldColor = _colorLibrary.GetAssociatedColor("researchGoldLabel");
            Color greyColor = _colorLibrary.GetAssociatedColor("researchGreyLabel");
            _levelLabel.color = goldColor;
            _levelBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gradient_gold", false, CleanType.sprite);
            Color progressColor = _colorLibrary.GetAssociatedColor("researchBrownLabel");
            _progressLabel.color = goldColor;
            _titleLabel.color = goldColor;
            _descLabel.color = greyColor;
            _levelValueLabel.color = progressColor;
        }

        private void RefreshButtonColors()
        {        
            Color levelColor = _colorLibrary.GetAssociatedColor("researchLightBrownLabel");
            Color priceColor = _colorLibrary.GetAssociatedColor("researchBrownLabel");

            if (!_priceReactive.interactable)
            {
                _priceTitleLabel.color = Color.white;
                _priceValueLabel.color = Color.white;
            }
            else
            {
                _priceTitleLabel.color = Color.white;
                _priceValueLabel.color = Color.white;
            }
        }

        /// <summary>
        /// Completed: a gold level label and background, with every other text in brown.
        /// </summary>
        private void SetColorsAsCompleted()
        {
            Color goldColor = _colorLibrary.GetAssociatedColor("researchGoldLabel");
            Color greyColor = _colorLibrary.GetAssociatedColor("researchGreyLabel");

            _levelLabel.color = goldColor;
            _levelBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gradient_gold", false, CleanType.sprite);
            Color progressColor = _colorLibrary.GetAssociatedColor("researchBrownLabel");
            _progressLabel.color = progressColor;
            _titleLabel.color = progressColor;
            _descLabel.color = progressColor;
            _levelValueLabel.color = progressColor;
        }

        /// <summary>
        /// Returns the bonus for a single level, not the accumulated total, to fill {0} in the
        /// description.
        /// </summary>
        private string GetDescriptionValue()
        {
            switch (_staticModel.type)
            {
                case PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP:
                    // For example, a bonus of 150 gives "2".
                    return Mathf.Floor(_staticModel.bonus_per_level / 60).ToString(); //  Convert from seconds to minutes
                case PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED:
                case PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.FAMILY_MULT:
                case PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT:
                case PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT:
                case PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER:
                case PremiumResearchStaticModel.eResearchType.QUALITY_SEAL:
                case PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT:
                    // Fractional multipliers become percentages; for example, 0.05 gives 5.
                    return (_staticModel.bonus_per_level * 100).ToString();
                // An unlisted type logs an error and returns an empty string, which leaves {0}
                // blank in the description.
                default:
                    Debug.LogError("GetDescriptionValue not defined for the type " + _staticModel.type);
                    return "";
            }
        }

        private string GetProgressValue()
        {
            // The total bonus so far is level times bonus_per_level. RefreshData calls this only
            // when _dynamicModel is set.
            float value = _dynamicModel.level * _staticModel.bonus_per_level;
            switch (_staticModel.type)
            {
                case PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP:
                    // The value is floored to a whole number before it is formatted as a short
                    // time with the minutes and hours units; for example, level 2 with a bonus of
                    // 150 gives 300.
                    return "+" + ((int)Math.Floor(value)).ToShortReadableTime(-1, TIME_UNIT.MINUTES, TIME_UNIT.HOURS);
                case PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED:
                case PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT:
                case PremiumResearchStaticModel.eResearchType.FAMILY_MULT:
                case PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT:
                case PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT:
                case PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT:
                case PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER:
                case PremiumResearchStaticModel.eResearchType.QUALITY_SEAL:
                case PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT:
                    // Rounded to a whole percent; for example, level 3 with a bonus of 0.05 gives
                    // 0.15, then 15, shown as "+15%".
                    return "+" + Mathf.RoundToInt(value * 100).ToDotSeparated("N0") + "%";
                default:
                    Debug.LogError("GetProgressValue not defined for the type " + _staticModel.type);
                    return "";
            }
        }
    }
}
