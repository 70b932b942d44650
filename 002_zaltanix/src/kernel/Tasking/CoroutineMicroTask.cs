/*
 * Runs a coroutine on a MonoBehaviour as a task: the coroutine factory receives the error
 * callback, and the then-actions run only if that callback was never invoked. startco waits for
 * the inner coroutine, checks the fail flag set by the first error handler, and disposes
 * afterwards.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zaltanix.Kernel.Tasking
{
    public class CoroutineMicroTask : MicroTask
    {
        internal Func<Action<object>, IEnumerator> taskToRun;

        internal MonoBehaviour monob;

        bool fail;

        Action thenAction = () => { };

        internal CoroutineMicroTask(MonoBehaviour monob)
        {
            this.monob = monob;
            // Replaces the base no-op handler, so any handlers combined later run after fail has
            // been set.
            taskOnError = (a) => { fail = true; };
        }

        public CoroutineMicroTask(MonoBehaviour monob, Func<Action<object>, IEnumerator> taskToRun, Action<object> taskOnError = null) : this(monob)
        {
            this.taskToRun = taskToRun;
            // Combining with a null handler leaves the chain unchanged.
            this.taskOnError += taskOnError;
        }

        protected override void SafeExecution()
        {
            try
            {
                monob.StartCoroutine(startco());
            }
            catch (Exception e)
            {
                taskOnError?.Invoke(e);
            }
        }

        /// <summary>
        /// Unlike the base class, then-actions are kept apart from the task body and run after the
        /// coroutine ends.
        /// </summary>
        public override Promise Then(Action thenAction)
        {
            this.thenAction += thenAction;
            return this;
        }

        IEnumerator startco()
        {
            // Passes the error chain so the coroutine can report failure; the then-actions wait
            // until it finishes.
            yield return monob.StartCoroutine(taskToRun(taskOnError));

            if (!fail)
            {
                thenAction();
            }

            Dispose();
        }

        protected override void Dispose()
        {
            base.Dispose();
            monob = null;
        }
    }
}
