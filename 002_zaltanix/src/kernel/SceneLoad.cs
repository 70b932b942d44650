/*
 * Static coroutine helpers that load a SceneModel's Unity scene in the mode its loadType selects.
 * They report progress through the model's loadProgress field, which Kernel polls to drive a
 * loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace zaltanix.kernel
{
    /// <summary>
    /// Scene loader chunk to use with StartCoroutine blocks
    /// </summary>
    public class SceneLoad : MonoBehaviour
    {
        public static IEnumerator LoadScene(SceneModel scene)
        {
            // Progress goes to 0, then takes the async operation's values, then becomes exactly 1
            // at the end; that final 1 is what Kernel's polling loop waits for.
            scene.loadProgress = 0f;
            switch (scene.loadType)
            {
                case SceneModel.LOAD_TYPE.SYNC:
                    // The synchronous cases yield nothing, so the whole coroutine finishes on its
                    // first step.
                    LoadScene(scene, LoadSceneMode.Single);
                    break;

                case SceneModel.LOAD_TYPE.ADDITIVE_SYNC:
                    LoadScene(scene, LoadSceneMode.Additive);
                    break;

                case SceneModel.LOAD_TYPE.ASYNC:
                    yield return LoadSceneAsync(scene, LoadSceneMode.Single);
                    break;

                case SceneModel.LOAD_TYPE.ADDITIVE_ASYNC:
                    yield return LoadSceneAsync(scene, LoadSceneMode.Additive);
                    break;
            }

            scene.loadProgress = 1f;
        }

        public static void LoadScene(SceneModel scene, LoadSceneMode loadSceneMode)
        {
            SceneManager.LoadScene(scene.sceneName, loadSceneMode);
        }

        public static IEnumerator LoadSceneAsync(SceneModel scene, LoadSceneMode loadSceneMode)
        {
            string sceneName = scene.sceneName;
            AsyncOperation loadOp
                = SceneManager.LoadSceneAsync(sceneName, loadSceneMode);

            while (!loadOp.isDone)
            {
                yield return null;
                // Copied after each frame's yield, so the last value seen here comes from before
                // isDone turned true.
                scene.loadProgress = loadOp.progress;
            }
        }
    }
}
