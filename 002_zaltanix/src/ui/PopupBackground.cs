using UnityEngine;
using Zenject;

namespace zaltanix.ui {
    /// <summary>
    /// The shade behind popups: visible while a popup that asks for it is open; a click on it goes
    /// to the top popup.
    /// </summary>
    public class PopupBackground : MonoBehaviour {
        [Inject]
        private MenuController _menuController;

        public void Refresh() {
            bool visible = false;
            foreach (PopupMenu popup in _menuController.popups) {
                if (popup.showPopupBackground) {
                    visible = true;
                }
            }
            gameObject.SetActive(visible);
        }

        public void OnClick() {
            if (_menuController.popups.Count > 0) {
                _menuController.popups[_menuController.popups.Count - 1].OnPopupBackgroundClick();
            }
        }
    }
}
