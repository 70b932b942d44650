/*
 * A menu shown and hidden by activating its GameObject, with isVisible following that state. Show,
 * Hide and the back button all end in ShowNow or HideNow.
 */
using UnityEngine;
using Zenject;

namespace zaltanix.ui {
    /// <summary>
    /// A menu on the UI canvas: shown and hidden by activating its object.
    /// </summary>
    public class BasicMenu : MonoBehaviour {
        [Inject]
        protected MenuController _menuController;

        /// <summary>
        /// The GameObject's name, which MenuProvider matches and gives to the menus it
        /// instantiates.
        /// </summary>
        public string menuName {
            get { return name; }
        }

        public bool isVisible { get; protected set; }

        public virtual void Show() {
            ShowNow();
        }

        public virtual void ShowNow() {
            isVisible = true;
            gameObject.SetActive(true);
        }

        public virtual void Hide() {
            HideNow();
        }

        public virtual void HideNow() {
            isVisible = false;
            gameObject.SetActive(false);
        }

        public virtual void OnNativeBackButtonClick() {
            Hide();
        }
    }
}
