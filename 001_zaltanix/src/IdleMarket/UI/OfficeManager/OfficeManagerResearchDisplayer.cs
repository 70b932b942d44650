/*
 * Renders one research row for a generator model and lets the player buy the next research level.
 * ShowInternal hides the row for a null model. Otherwise it picks one of two layouts by the
 * generator's level: above 0 shows the research level, progress, bonus, localized texts and a
 * price or max state; 0 shows a short greyed row with the missing-building text and a disabled
 * button. Refresh keeps the price label current for unlocked rows. The upgrade handler levels up
 * the research through MarketSystem, redraws the row and raises OnPurchased. Subclasses override
 * ShowInternal and OnUpgradeButtonClicked to show other data.
 */
using zaltanix.ui;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Sliders;
using Zaltanix.IdleMarket.UI.Widgets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
    public class OfficeManagerResearchDisplayer : DisplayerBase<GeneratorModel>
    {
        /// <summary>
        /// Shown only for unlocked rows, where it holds the level number.
        /// </summary>
        [SerializeField] protected GameObject _levelArea;
        [SerializeField] protected TextMeshProUGUI _levelLabel;

        /// <summary>
        /// Localized by key. ShowInternal sets the key and then calls Localize, so the text follows
        /// the model.
        /// </summary>
        [SerializeField] protected TextLocalize _titleLabel;
        [SerializeField] protected TextLocalize _descriptionLabel;

        [SerializeField] protected Image _icon;

        [SerializeField] protected MarketButton _upgradeButton;
        /// <summary>
        /// Price widget. ShowAsNormal and ShowAsMaxReached switch its state, and Refresh
        /// re-evaluates it every second.
        /// </summary>
        [SerializeField] protected ButtonPriceReactive _priceLabel;

        [SerializeField] protected MarketSlider _progressSlider;
        [SerializeField] protected Image _bonusIcon;
        [SerializeField] protected TextMeshProUGUI _bonusValue;

        [Header("Parameters")] 
        [SerializeField] protected string _bonusFormatKey = "GENERIC_BONUS_FORMAT";
        
        /// <summary>
        /// Preferred heights set on this object's LayoutElement for unlocked and locked rows, so
        /// the parent layout resizes the row.
        /// </summary>
        [SerializeField] protected float _unlockedlSize;
        [SerializeField] protected float _lockedSize;

        [SerializeField] protected Color _titleUnlockedColor;
        [SerializeField] protected Color _titleLockedColor;

        [SerializeField] protected Color _descriptionUnlockedColor;
        [SerializeField] protected Color _descriptionLockedColor;

        /// <summary>
        /// Injected by Zenject. Both are used only once the row is shown or clicked.
        /// </summary>
        [Inject] protected IAssetProvider AssetProvider { get; private set; }
        [Inject] protected MarketSystem MarketSystem { get; private set; }

        protected override void ShowInternal(GeneratorModel element)
        {
            // A null model, such as no generator found for an id, hides the whole row instead of
            // drawing it.
            if (element == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            // Requires a LayoutElement on the same object.
            var layoutElement = this.GetComponent<LayoutElement>();
            
            // The generator's own level decides whether the row is unlocked: research is open only
            // once the generator is at level 1 or above.
            if (element.level > 0)
            {
                layoutElement.preferredHeight = _unlockedlSize;

                _levelArea.SetActive(true);
                // Unlike the unlock check, this label shows the research level.
                _levelLabel.text = element.researchLevel.ToString();
                
                _titleLabel.key = element.ResearchNameKey;
                _descriptionLabel.key = element.ResearchDescriptionKey;
                _titleLabel.Localize();
                _descriptionLabel.Localize();

                _icon.sprite = AssetProvider.ProvideResourceByName<Sprite>(element.ResearchIconName);

                _progressSlider.gameObject.SetActive(true);
                _progressSlider.value = element.ResearchLevelsProgress;

                _bonusIcon.gameObject.SetActive(true);
                // The bonus icon stays visible only when the provider finds a sprite for the name.
                Sprite bonusIcon = AssetProvider.ProvideResourceByName<Sprite>(element.ResearchBonusIconName);

                if (bonusIcon != null)
                {
                    _bonusIcon.gameObject.SetActive(true);
                    _bonusIcon.sprite = bonusIcon;
                }
                else
                {
                    _bonusIcon.gameObject.SetActive(false);
                }

                _bonusValue.gameObject.SetActive(true);

                string bonusValueFormat = Language.Get(_bonusFormatKey, "RESEARCHES");
                // Fills the localized format with the current research bonus. For example, the
                // format "x{0}" with a bonus of 2 gives "x2".
                _bonusValue.text = string.Format(bonusValueFormat, element.CurrentResearchLevelBonus);

                _upgradeButton.interactable = true;
                
                // While another level can be bought, the price label shows the next cost. At the
                // last level it switches to max reached, and requiredPrice keeps its previous
                // value.
                if (element.CanLevelUpResearch)
                {
                    ShowUpgradeButton();
                    _priceLabel.ShowAsNormal();
                    _priceLabel.requiredPrice = element.NextLevelResearchCost;
                }
                else
                {
                    ShowAsMaxReached();
                }

                var titleTextMesh = _titleLabel.GetComponent<TextMeshProUGUI>();
                var descriptionTextMesh = _descriptionLabel.GetComponent<TextMeshProUGUI>();

                titleTextMesh.color = _titleUnlockedColor;
                descriptionTextMesh.color = _descriptionUnlockedColor;
            }
            else
            {
                //Если не разблокировано
                ShowUpgradeButton();
                _levelArea.SetActive(false);
                
                layoutElement.preferredHeight = _lockedSize;

                _progressSlider.gameObject.SetActive(false);
                _bonusIcon.gameObject.SetActive(false);
                _bonusValue.gameObject.SetActive(false);

                _titleLabel.key = element.ResearchNameKey;
                _titleLabel.Localize();
                _descriptionLabel.key = element.ResearchMissingBuildingKey;
                _descriptionLabel.Localize();

                _icon.sprite = AssetProvider.ProvideResourceByName<Sprite>(element.ResearchIconName);

                // The locked row still shows the next research cost, but the button is disabled so
                // it cannot be bought.
                _priceLabel.requiredPrice = element.NextLevelResearchCost;
                _upgradeButton.interactable = false;
                
                var titleTextMesh = _titleLabel.GetComponent<TextMeshProUGUI>();
                var descriptionTextMesh = _descriptionLabel.GetComponent<TextMeshProUGUI>();
                
                titleTextMesh.color = _titleLockedColor;
                descriptionTextMesh.color = _descriptionLockedColor;
            }
            
            // Updates the price label. For locked rows this call does nothing.
            Refresh();
        }
        
        protected void ShowUpgradeButton()
        {
            _priceLabel.ShowAsNormal();
        }

        protected void ShowAsMaxReached()
        {
            _priceLabel.ShowAsMaxReached();
        }
        public override void Refresh()
        {
            // Guarded so that a row with no model, or with a generator at level 0, never touches
            // the price label.
            if (model != null && model.level > 0)
            {
                _priceLabel.Refresh();
            }
        }

        protected override void SubscribeToEventsInternal()
        {
            // Subscribe and unsubscribe pass the same method, so the listener added here is the
            // one that gets removed.
            _upgradeButton.onClick.AddListener(OnUpgradeButtonClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _upgradeButton.onClick.RemoveListener(OnUpgradeButtonClicked);
        }

        /// <summary>
        /// Raised after each research purchase made through this row, once the row has been
        /// redrawn.
        /// </summary>
        public UnityEngine.Events.UnityEvent OnPurchased;

        protected virtual void OnUpgradeButtonClicked()
        {
            // Levels up the research by the model id. The row then redraws from the same model
            // before the listeners are told.
            MarketSystem.LevelUpResearch(model.id);
            
            Show(model);
            OnPurchased.Invoke();
        }
    }
}
