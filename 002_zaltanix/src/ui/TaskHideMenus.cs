/*
 * Task that requests each named menu from the MenuProvider and hides it, instantly or animated,
 * when it is delivered.
 */
using zaltanix.taskmanager;
using zaltanix.util;
using Zenject;

namespace zaltanix.ui {
    public class TaskHideMenus : Task {
        public string[] menuNames;
        public bool isInstantAction;

        [Inject]
        private MenuProvider _menuProvider;


        protected override void DoStart() {
            for (int i = 0; i < menuNames.Length; i++) {
                string menuName = menuNames[i];
                _menuProvider.GetMenu<BasicMenu>(menuName, OnMenuLoaded);
            }

            // Completes once all requests are issued, without waiting for OnMenuLoaded.
            Complete();
        }

        private void OnMenuLoaded(BasicMenu menu) {
            if (isInstantAction) {
                menu.HideNow();
            } else {
                menu.Hide();
            }
        }
    }
}
