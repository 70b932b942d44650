/*
 * Runs an action once and synchronously, routing any exception to an error handler and then
 * dropping both delegates.
 */
using System;
using UnityEngine;

namespace Zaltanix.Kernel.Tasking
{
    public class MicroTask : Promise
    {
        internal Action taskToRun = () => { };
        internal Action<object> taskOnError = (a) => { };

        internal MicroTask()
        {

        }

        public MicroTask(Action taskToRun, Action<object> taskOnError = null)
        {
            this.taskToRun = taskToRun;
            this.taskOnError = taskOnError;
        }

        public virtual Promise Then(Action thenAction)
        {
            // Then-actions are appended to the body, so they run inside the same try block and are
            // skipped if an earlier part throws.
            taskToRun += thenAction;
            return this;
        }

        public virtual void Run()
        {
            SafeExecution();
        }

        protected virtual void SafeExecution()
        {
            try
            {
                taskToRun();
            }
            catch (Exception e)
            {
                taskOnError?.Invoke(e);
            }

            // After this, a second Run finds a null body; the resulting exception is caught, and
            // with the handler also null nothing visible happens.
            Dispose();
        }

        protected virtual void Dispose()
        {
            taskToRun = null;
            taskOnError = null;
        }
    }
}
