/*
 * Asks the market system to refresh decorations and completes only when that callback fires, so
 * the task stays running until then.
 */
using zaltanix.taskmanager;
using Zaltanix.IdleMarket.Market;
using Zenject;

namespace Zaltanix.IdleMarket.Tasks
{
    public class TaskLoadDecorations : Task
    {
        [Inject] private MarketSystem _marketSystem;
        
        protected override void DoStart()
        {
            _marketSystem.RefreshDecorations(OnSceneLoaded);
        }

        private void OnSceneLoaded()
        {
            Complete();
        }
    }
}
