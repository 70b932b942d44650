/*
 * Shows how much money was earned while away and how much time passed. On collect, it adds the
 * stored amount to the market model's money, sets moneyPending to zero, hides the menu and runs
 * the close callback. Setup must run before the menu is shown, because Collect uses the amount and
 * the callback that Setup stores.
 */
using System;
using Zaltanix.IdleMarket.UI.Buttons;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// Tells what the market earned while the player was away; the collect button banks it
    /// (moneyPending goes into money) and closes the menu.
    /// </summary>
    public class WelcomeBackMenu : MarketMenu
    {
        [SerializeField] private TextMeshProUGUI _moneyEarnedLabel;
        [SerializeField] private TextMeshProUGUI _timeElapsedLabel;
        [SerializeField] private MarketButton _collectButton;

        [Inject] private GameplaySystem _gameplaySystem;

        private double _moneyEarned;
        private Action _onClosed;

        public void Setup(double oldMoney, int timeElapsed, double moneyEarned, Action onClosed)
        {
            _moneyEarned = moneyEarned;
            _onClosed = onClosed;
            // The "0" format rounds to a whole number with no separators, so 1234.6 shows as
            // "1235".
            _moneyEarnedLabel.text = moneyEarned.ToString("0");
            // TimeSpan's default text is hh:mm:ss, with days placed in front past 24 hours: 3725
            // seconds shows as "01:02:05".
            _timeElapsedLabel.text = TimeSpan.FromSeconds(timeElapsed).ToString();
        }

        protected override void SubscribeToEventsInternal()
        {
            _collectButton.onClick.AddListener(Collect);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _collectButton.onClick.RemoveListener(Collect);
        }

        private void Collect()
        {
            _gameplaySystem.GetMarketModel().money += _moneyEarned;
            _gameplaySystem.GetMarketModel().moneyPending = 0;
            Hide();
            // The callback is taken and cleared before it runs, so a Setup made from inside it
            // keeps its new callback instead of having it wiped.
            Action onClosed = _onClosed;
            _onClosed = null;
            onClosed?.Invoke();
        }
    }
}
