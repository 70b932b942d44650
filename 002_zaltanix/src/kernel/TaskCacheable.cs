using zaltanix.taskmanager;
using UnityEngine;

namespace zaltanix.kernel
{
    /// <summary>
    /// Task is completed automatically if has been completed successfully once, <br/>
    /// multiple calls will do nothing<br/>
    /// Extend DoStartCache to create your task
    /// </summary>
    public class TaskCacheable : Task
    {

        /// <summary>
        /// Stays set for the life of this task object, so later runs complete at once without work.
        /// </summary>
        protected bool alreadyCompleted;

        protected override void DoStart()
        {
            // Later starts complete right away, which sets alreadyCompleted again.
            if (alreadyCompleted)
            {
                base.Complete();
                return;
            }

            DoStartCache();
        }

        protected virtual void DoStartCache()
        {

        }

        public override void Complete()
        {
            alreadyCompleted = true;
            base.Complete();
        }
    }
}
