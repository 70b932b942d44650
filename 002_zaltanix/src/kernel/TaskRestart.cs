/*
 * Task that triggers RestartManager's full restart, which starts its restart task list, and
 * completes immediately.
 */
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskRestart : Task
    {
        [Inject] private RestartManager _restartManager;

        protected override void DoStart()
        {
            _restartManager.Restart();
            Complete();
        }
    }
}
