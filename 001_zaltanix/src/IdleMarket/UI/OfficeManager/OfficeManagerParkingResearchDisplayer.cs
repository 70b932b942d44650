/*
 * Draws the parking row, which levels the parking generator itself instead of a research. Its
 * level, progress, bonus and price come from the generator's own level, level progress, current
 * production and level-up price. The layout otherwise follows the base displayer: a tall coloured
 * view when the level is above 0, a short locked view otherwise, then Refresh. Clicking upgrade
 * levels up the "PARKING" generator and redraws the row from the stored model.
 */
using zaltanix.ui;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.OfficeManager
{
    public class OfficeManagerParkingResearchDisplayer : OfficeManagerResearchDisplayer
    {
        protected override void ShowInternal(GeneratorModel element)
        {
            var layoutElement = this.GetComponent<LayoutElement>();

            // Level 0 means the parking is not built yet. Any higher level shows the full row.
            if (element.level > 0)
            {
                layoutElement.preferredHeight = _unlockedlSize;

                _levelArea.SetActive(true);
                // Shows the generator level, where research rows show the research level instead.
                _levelLabel.text = element.level.ToString();
                
                _titleLabel.key = element.ResearchNameKey;
                _descriptionLabel.key = element.ResearchDescriptionKey;
                _titleLabel.Localize();
                _descriptionLabel.Localize();

                _icon.sprite = AssetProvider.ProvideResourceByName<Sprite>(element.ResearchIconName);
                
                // The price is set before the max check, so the label still holds the level-up
                // price when it is shown as max reached.
                _priceLabel.requiredPrice = element.GetLevelUpPrice();

                _progressSlider.gameObject.SetActive(true);
                _progressSlider.value = element.LevelProgress;

                _bonusIcon.gameObject.SetActive(true);
                // The bonus icon stays visible only when the provider returns a sprite for the
                // name. Otherwise it is hidden rather than shown as an empty image.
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
                // Puts the current production into the localized format as argument 0. For
                // example, a format "+{0}" with production 5 gives "+5".
                _bonusValue.text = string.Format(bonusValueFormat, element.GetCurrentProduction());

                _upgradeButton.interactable = true;
                
                if (element.CanLevelUp)
                {
                    ShowUpgradeButton();
                    _priceLabel.ShowAsNormal();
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
                // Locked rows show the missing-building text in place of the research description.
                _descriptionLabel.key = element.ResearchMissingBuildingKey;
                _descriptionLabel.Localize();

                _icon.sprite = AssetProvider.ProvideResourceByName<Sprite>(element.ResearchIconName);

                _priceLabel.requiredPrice = element.GetLevelUpPrice();
                // The button is disabled while the parking is locked, so the click handler can
                // only run once the parking is built.
                _upgradeButton.interactable = false;

                var titleTextMesh = _titleLabel.GetComponent<TextMeshProUGUI>();
                var descriptionTextMesh = _descriptionLabel.GetComponent<TextMeshProUGUI>();

                titleTextMesh.color = _titleLockedColor;
                descriptionTextMesh.color = _descriptionLockedColor;
            }

            // Refresh then updates the price label, but only when the level is above 0.
            Refresh();
        }

        protected override void OnUpgradeButtonClicked()
        {
            // Levels up the parking generator rather than a research. Unlike the base handler,
            // this handler does not invoke OnPurchased.
            MarketSystem.LevelUpGenerator("PARKING", true);
            // Redraws from the stored model so that the new level, price and max state appear.
            Show(model);
        }
    }
}
