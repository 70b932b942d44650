/*
 * Task that waits for any running main-scene switch to finish, asks the Kernel to enter the scene
 * given by settings.initialSceneId, then waits for that switch to finish before completing.
 */
using System.Collections;
using zaltanix.corebase;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.kernel
{
    public class TaskEnterInitialScene : Task
    {
        [Inject] protected Kernel _kernel;

        protected override void DoStart()
        {
            StartCoroutine(WaitAndEnterScene());
        }

        private IEnumerator WaitAndEnterScene()
        {
            int initialSceneId = _kernel.settings.initialSceneId;
            SceneModel sceneModel = _kernel.settings.GetSceneById(initialSceneId);
            while (_kernel.changingMainScene)
            {
                yield return null;
            }

            _kernel.EnterScene(sceneModel);

            // Completion waits for the whole switch, including the scene's enter tasks.
            while (_kernel.changingMainScene)
            {
                yield return null;
            }

            Complete();
        }
    }
}
