/*
 * A task that completes as soon as it starts, doing no work.
 */
using zaltanix.taskmanager;

namespace Zaltanix.Game.Scripts.Task
{
    public class TaskTestIronsourceIntegration : zaltanix.taskmanager.Task
    {
        protected override void DoStart()
        {
            Complete();
        }
    }
}
