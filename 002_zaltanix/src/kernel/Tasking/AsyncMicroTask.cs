using System;

namespace Zaltanix.Kernel.Tasking
{
    /// <summary>
    /// A MicroTask whose task, follow-ups and error handling run off the calling thread.
    /// </summary>
    public class AsyncMicroTask : MicroTask
    {
        internal AsyncMicroTask()
        {
        }

        protected override void SafeExecution()
        {
            System.Threading.Tasks.Task.Run(() => base.SafeExecution());
        }
    }
}
