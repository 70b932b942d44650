using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.ui {
    /// <summary>
    /// Keeps the main menu (with a stack of earlier main menus when the settings enable it) and the
    /// popups that are open.
    /// </summary>
    public class MenuController : MonoBehaviour {
        [Inject]
        private UISettings _settings;

        private readonly List<BasicMenu> _mainMenuStack = new List<BasicMenu>();
        private readonly List<PopupMenu> _popups = new List<PopupMenu>();

        public BasicMenu mainMenu { get; private set; }

        public IList<PopupMenu> popups {
            get { return _popups; }
        }

        public void ShowMainMenu(BasicMenu menu, bool addToStack) {
            SetMainMenu(menu, addToStack);
            menu.Show();
        }

        public void ShowMainMenuNow(BasicMenu menu, bool addToStack) {
            SetMainMenu(menu, addToStack);
            menu.ShowNow();
        }

        private void SetMainMenu(BasicMenu menu, bool addToStack) {
            if (mainMenu != null && mainMenu != menu) {
                if (addToStack && _settings != null && _settings.isLastMainMenuStackEnabled) {
                    _mainMenuStack.Add(mainMenu);
                }
                mainMenu.HideNow();
            }
            mainMenu = menu;
        }

        /// <summary>
        /// Goes back to the main menu shown before the current one, if the stack holds one.
        /// </summary>
        public void ShowLastMainMenu() {
            if (_mainMenuStack.Count == 0) {
                return;
            }
            BasicMenu last = _mainMenuStack[_mainMenuStack.Count - 1];
            _mainMenuStack.RemoveAt(_mainMenuStack.Count - 1);
            ShowMainMenu(last, false);
        }

        public void AddPopup(PopupMenu popup) {
            if (!_popups.Contains(popup)) {
                _popups.Add(popup);
            }
        }

        public void RemovePopup(PopupMenu popup) {
            _popups.Remove(popup);
        }

        public void CloseAllPopupsNow() {
            foreach (PopupMenu popup in _popups.ToArray()) {
                popup.HideNow();
            }
            _popups.Clear();
        }

        public void CloseAllNow() {
            CloseAllPopupsNow();
            if (mainMenu != null) {
                mainMenu.HideNow();
                mainMenu = null;
            }
            _mainMenuStack.Clear();
        }

        /// <summary>
        /// The native back button: the top popup handles it, else the main menu.
        /// </summary>
        public void OnNativeBackButtonClick() {
            if (_popups.Count > 0) {
                _popups[_popups.Count - 1].OnNativeBackButtonClick();
            } else if (mainMenu != null) {
                mainMenu.OnNativeBackButtonClick();
            }
        }
    }
}
