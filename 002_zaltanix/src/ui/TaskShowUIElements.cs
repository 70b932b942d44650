/*
 * Task that shows each named DoozyUI element, instantly or animated per isInstantAction, then
 * completes immediately.
 */
using zaltanix.taskmanager;
using zaltanix.util;
using DoozyUI;
using Zenject;

namespace zaltanix.ui {
    public class TaskShowUIElements : Task {
        public string[] elementNames;
        public bool isInstantAction;


        protected override void DoStart() {
            for (int i = 0; i < elementNames.Length; i++) {
                DoozyUI.UIManager.ShowUiElement(elementNames[i], isInstantAction);
            }

            Complete();
        }
    }
}
