using System;
using DG.Tweening;
using Zaltanix.IdleMarket.Utils;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// The market's UI root: the popups, the money and gem effects, the main menu, the one menu
    /// open over it, the welcome-back menu and the world camera the market bounds.
    /// </summary>
    public class UISystem : MonoBehaviour
    {
        [SerializeField] private PopupsSystem _popups;
        [SerializeField] private UiEffectsSystem _effects;
        [SerializeField] private MainMenu _mainMenu;
        [SerializeField] private WelcomeBackMenu _welcomeBackMenu;
        [SerializeField] private CameraMovementController _worldCameraMovement;

        private MarketMenu _currentMenu;

        public PopupsSystem Popups => _popups;
        public UiEffectsSystem Effects => _effects;
        public CameraMovementController WorldCameraMovement => _worldCameraMovement;

        public bool HasMenuVisible => _currentMenu != null && _currentMenu.IsVisible;
        public bool HasPopupVisible => _popups != null && _popups.HasPopupVisible;

        /// <summary>The popups start hidden, over no background; the effects take the canvas's size.</summary>
        private void Start()
        {
            _popups?.Initialize();
            _effects?.Initialize();
        }

        public MainMenu GetMainMenu()
        {
            return _mainMenu;
        }

        /// <summary>Shows the main menu after delay seconds; onShown runs once it is up.</summary>
        public void ShowMainMenu(float delay = 0f, Action onShown = null)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.SetId("UI");
            sequence.AppendInterval(delay);
            sequence.AppendCallback(() =>
            {
                if (_mainMenu != null) _mainMenu.Show();
                onShown?.Invoke();
            });
        }

        public void HideMainMenu(float duration = 0.2f)
        {
            _mainMenu?.Hide(duration);
        }

        /// <summary>The main menu stays on screen but takes no input.</summary>
        public void EnableMainMenu()
        {
            if (_mainMenu != null) { _mainMenu.GetComponent<CanvasGroup>().interactable = true; }
        }

        public void DisableMainMenu()
        {
            if (_mainMenu != null) { _mainMenu.GetComponent<CanvasGroup>().interactable = false; }
        }

        /// <summary>Opens a menu over the main menu, closing the one open before.</summary>
        public void ShowMenu(MarketMenu menu)
        {
            HideCurrentMenu();
            _currentMenu = menu;
            menu.Show();
        }

        public void HideCurrentMenu()
        {
            if (_currentMenu == null) return;
            MarketMenu menu = _currentMenu;
            _currentMenu = null;
            menu.Hide();
        }

        /// <summary>
        /// What was earned while away; onShown runs once the menu is up, onClosed when the player
        /// collects and it closes.
        /// </summary>
        public void ShowWelcomeBackMenu(double oldMoney, int timeElapsed, double moneyEarned, Action onShown, Action onClosed)
        {
            _welcomeBackMenu.Setup(oldMoney, timeElapsed, moneyEarned, () =>
            {
                if (_currentMenu == _welcomeBackMenu) _currentMenu = null;
                onClosed?.Invoke();
            });
            ShowMenu(_welcomeBackMenu);
            onShown?.Invoke();
        }
    }
}
