/*
 * Task that requests each named menu and shows it once it is delivered. The first delivered menu
 * that is not a PopupMenu becomes the main menu through MenuController, and every other menu is
 * shown directly.
 */
using zaltanix.taskmanager;
using zaltanix.util;
using Zenject;

namespace zaltanix.ui {
    public class TaskShowMenus : Task {
        public string[] menuNames;
        public bool isInstantAction;

        [Inject]
        private MenuProvider _menuProvider;
        [Inject]
        private MenuController _menuController;

        private bool _isMainMenuSet;


        protected override void DoStart() {
            // Reset on each run so every start picks its own main menu, and completion does not
            // wait for the callbacks.
            _isMainMenuSet = false;
            for (int i = 0; i < menuNames.Length; i++) {
                string menuName = menuNames[i];
                _menuProvider.GetMenu<BasicMenu>(menuName, OnMenuLoaded);
            }
            Complete();
        }

        private void OnMenuLoaded(BasicMenu menu) {
            // Example: menus delivered in the order popup P, menu A, menu B give P shown, A as the
            // main menu, B shown.
            if (menu as PopupMenu != null || _isMainMenuSet) {
                ShowMenu(menu);
            } else {
                _isMainMenuSet = true;
                ShowMainMenu(menu);
            }
        }

        private void ShowMenu(BasicMenu menu) {
            if (isInstantAction) {
                menu.ShowNow();
            } else {
                menu.Show();
            }
        }

        private void ShowMainMenu(BasicMenu menu) {
            if (isInstantAction) {
                _menuController.ShowMainMenuNow(menu, true);
            } else {
                _menuController.ShowMainMenu(menu, true);
            }
        }
    }
}
