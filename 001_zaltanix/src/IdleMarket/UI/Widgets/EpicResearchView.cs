using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.PremiumResearch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    /// <summary>
    /// A premium research card a sale gives: its title, icon and how many levels come with it.
    /// </summary>
    public class EpicResearchView : MonoBehaviour
    {
        [Inject] private IAssetProvider _assetProvider;

        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private Image _icon;

        /// <summary>Does nothing for a research the static data doesn't hold.</summary>
        public void RefreshData(PremiumResearchStaticModel research, int amount)
        {
            if (research == null)
            {
                return;
            }
            _titleLabel.text = Language.Get(research.id.ToUpper(), "RESEARCHES");
            _amountLabel.text = "x" + amount;
            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(research.icon, false, CleanType.sprite);
        }
    }
}
