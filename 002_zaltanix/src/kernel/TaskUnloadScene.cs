/*
 * Task that unloads the Unity scene named sceneName asynchronously, or completes at once when that
 * scene is not loaded.
 */
using System.Collections;
using zaltanix.taskmanager;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace zaltanix.kernel
{
    public class TaskUnloadScene : Task
    {
        public string sceneName;

        protected override void DoStart()
        {
            Scene scene = SceneManager.GetSceneByName(sceneName);
            if (scene.isLoaded)
            {
                StartCoroutine(UnloadAndWait(scene));
            }
            else
            {
                Complete();
            }
        }

        private IEnumerator UnloadAndWait(Scene scene)
        {
            AsyncOperation loadOp
                = SceneManager.UnloadSceneAsync(scene);

            while (!loadOp.isDone)
            {
                yield return null;
            }

            // Started by method name on this component. It waits for the end of the frame, so the
            // garbage collection and asset unload run after Complete below.
            StartCoroutine("CleanMemory");

            Complete();
        }

        private IEnumerator CleanMemory()
        {
            yield return new WaitForEndOfFrame();
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }
}
