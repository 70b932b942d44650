/*
 * Task that turns on RestartManager's inactivity tracking and completes at once; the setter also
 * resets the touch clock.
 */
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskEnableInactivityCheck : Task
    {
        [Inject] private RestartManager _restartManager;

        protected override void DoStart()
        {
            _restartManager.isInactivityCheckDisabled = false;
            Complete();
        }
    }
}
