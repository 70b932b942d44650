/*
 * The title and description are read from TitleKey and DescriptionKey when the popup is
 * initialized, so the keys must be set first; changing them later leaves the labels as they were.
 * The button listeners are added and removed with the subscription hooks.
 */
using System;
using TMPro;
using UnityEngine;
using Zaltanix.IdleMarket.UI.Buttons;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// A yes/no question: a localized title and description, an accept and a cancel button; the
    /// popup closes after either choice has run.
    /// </summary>
    public class BinaryChoicePopup : MarketPopup
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private MarketButton _acceptButton;
        [SerializeField] private MarketButton _cancelButton;

        public string TitleKey { get; set; }
        public string DescriptionKey { get; set; }
        public Action OnAccept { get; set; }
        public Action OnCancel { get; set; }

        protected override void InitializeInternal()
        {
            _titleLabel.text = Language.Get(TitleKey, "UI");
            _descriptionLabel.text = Language.Get(DescriptionKey, "UI");
        }

        protected override void SubscribeToEventsInternal()
        {
            _acceptButton.onClick.AddListener(OnAcceptButtonClick);
            _cancelButton.onClick.AddListener(OnCancelButtonClick);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _acceptButton.onClick.RemoveListener(OnAcceptButtonClick);
            _cancelButton.onClick.RemoveListener(OnCancelButtonClick);
        }

        private void OnAcceptButtonClick()
        {
            // The chosen callback runs before Close, and a null callback is skipped, so Close
            // still happens.
            OnAccept?.Invoke();
            Close();
        }

        private void OnCancelButtonClick()
        {
            OnCancel?.Invoke();
            Close();
        }
    }
}
