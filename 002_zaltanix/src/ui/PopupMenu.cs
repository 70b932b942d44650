using zaltanix.input;
using UnityEngine;
using Zenject;

namespace zaltanix.ui {
    public class PopupMenu : BasicMenu {
        public bool showPopupBackground = true;

        [Inject]
        private PopupBackground _popupBackground;

        [Inject] protected FilteredInputModule _filteredInputModule;

        /// <summary>
        /// Registers this popup with the menu controller before the background refresh, so the
        /// refresh can count it among open popups.
        /// </summary>
        public void OnPopupInAnimationStart() {
            _menuController.AddPopup(this);
            
            if (showPopupBackground) {
                _popupBackground.Refresh();
            }
        }
        
        /// <summary>
        /// Unregisters first so the background refresh no longer counts this popup.
        /// </summary>
        public void OnPopupOutAnimationStart() {
            _menuController.RemovePopup(this);
            
            if (showPopupBackground) {
                _popupBackground.Refresh();
            }
        }
        
        /// <summary>
        /// Closes the popup when the player presses outside of it, unless input is filtered.
        /// Overridable for popups that need a different behaviour.
        /// </summary>
        public virtual void OnPopupBackgroundClick() {
            // While a tutorial filter is active, outside presses and the back button do not close
            // the popup.
            if (!_filteredInputModule.isFilterEnabled) {
                Hide();
            }
        }
    
    
    
        /// <summary>
        /// The native back button behaves like a press on the background.
        /// </summary>
        public override void OnNativeBackButtonClick() {
            OnPopupBackgroundClick();
        }
    }
}
