using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.Messaging;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// The market's HUD, always under the other menus: the player's money and income per second
    /// (refreshed each second and when money is added) and the marker that tells a quest is ready
    /// to be claimed. Its buttons open the other menus.
    /// </summary>
    public class MainMenu : MarketMenu
    {
        [SerializeField] private TextMeshProUGUI _moneyLabel;
        [SerializeField] private TextMeshProUGUI _incomeLabel;
        [SerializeField] private GameObject _newQuestIndicator;

        [Inject] private MarketSystem _marketSystem;
        [Inject] private QuestController _questController;

        public override void GetFocus()
        {
            base.GetFocus();
            RefreshLabels();
            RefreshNewQuestButton();
        }

        /// <summary>Shows the new-quest marker while the current quest is completed and unclaimed.</summary>
        public void RefreshNewQuestButton()
        {
            _newQuestIndicator.SetActive(_questController.IsCurrentQuestCompleted());
        }

        protected override void SubscribeToEventsInternal()
        {
            MessageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnRefreshEvent);
            MessageBus.Subscribe<MoneyAddedEvent>(OnRefreshEvent);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            MessageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnRefreshEvent);
            MessageBus.UnSubscribe<MoneyAddedEvent>(OnRefreshEvent);
        }

        private void OnRefreshEvent(IMessageBusEvent eventData)
        {
            RefreshLabels();
            RefreshNewQuestButton();
        }

        private void RefreshLabels()
        {
            MarketModel model = _marketSystem.GetModel();
            if (model == null) return;
            _moneyLabel.text = model.money.ToShortUnitWithUnits();
            _incomeLabel.text = model.TotalProductionPerSecond.ToShortUnitWithUnits() + "/s";
        }
    }
}
