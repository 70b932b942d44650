/*
 * Initializes the injected PooledByTypeController and completes synchronously; dontRunAgain is set
 * before initialization starts.
 */
using UnityEngine;
using Zenject;
using Zaltanix.Frameworks.MVC;

namespace zaltanix.game
{
    using core;

    public class TaskInitControllers : taskmanager.Task
    {
        [Inject]
        PooledByTypeController pooledByTypeController;

        protected override void DoStart()
        {
            dontRunAgain = true;

            pooledByTypeController.Initialize();

            Complete();
        }
    }
}
