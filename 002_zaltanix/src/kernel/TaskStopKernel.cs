/*
 * Task that clears every global message bus subscription, stops the Kernel's boot and
 * current-scene tasks, then completes.
 */
using Zaltanix.Kernel;
using zaltanix.taskmanager;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskStopKernel : Task
    {
        [Inject] private Kernel _kernel;
        [Inject] private IMessageBusGlobalSubscriber _globalMessageBus;

        protected override void DoStart()
        {
            _globalMessageBus.ClearAll();
            _kernel.StopTasks();
            Complete();
        }
    }
}
