using System;
using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// A message: a localized title and description; OnClose runs when the player closes it.
    /// </summary>
    public class LabelPopup : MarketPopup
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;

        public string TitleKey { get; set; }
        public string DescriptionKey { get; set; }
        public Action OnClose { get; set; }

        protected override void InitializeInternal()
        {
            _titleLabel.text = Language.Get(TitleKey, "UI");
            _descriptionLabel.text = Language.Get(DescriptionKey, "UI");
        }

        protected override void OnCloseButtonClickedInternal()
        {
            OnClose?.Invoke();
        }
    }
}
