/*
 * Asks the UI system to show the main menu and completes only once its shown callback runs.
 */
using Zaltanix.IdleMarket.UI;
using zaltanix.taskmanager;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskShowMainMenu : Task
    {
        [Inject] private UISystem _uiSystem;
        
        protected override void DoStart()
        {
            _uiSystem.ShowMainMenu(0, OnMainMenuShown);
        }

        private void OnMainMenuShown()
        {
            Complete();
        }
    }
}
