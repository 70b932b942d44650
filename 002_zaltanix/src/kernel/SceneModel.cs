/*
 * Serializable description of one scene the kernel can load: its Unity scene name, numeric id, the
 * name of the GameObject holding its SceneController, and how it is loaded. loadProgress is
 * runtime-only; SceneLoad writes it and Kernel resets it.
 */
using System;
using UnityEngine;

namespace zaltanix.kernel
{
    /// <summary>
    /// Scene Model to configure the kernel SceneController, load type, and other behaviours
    /// </summary>
    [Serializable]
    public class SceneModel
    {
        public enum LOAD_TYPE
        {
            SYNC,
            ADDITIVE_SYNC,
            ASYNC,
            ADDITIVE_ASYNC
        }
        
        public string sceneName;
        public int id;

        public string sceneControllerName;

        [NonSerialized]
        public float loadProgress;

        public SceneController sceneController
        {
            get
            {
                // Looked up by GameObject name on every read, so only active objects are found,
                // and an error is logged when none matches.
                GameObject sceneControllerGameObject = GameObject.Find(sceneControllerName);
                if (sceneControllerGameObject == null)
                {
                    Debug.LogError("Unable to find scene controller named " + sceneControllerName +
                                   " for scene model " + sceneName);
                    return null;
                }

                return sceneControllerGameObject.GetComponent<SceneController>();
            }
        }

        public bool isAsync => loadType == LOAD_TYPE.ASYNC || loadType == LOAD_TYPE.ADDITIVE_ASYNC;
        /// <summary>
        /// Kernel sends an additive scene with no controller name down the secondary path.
        /// </summary>
        public bool isAdditive => loadType == LOAD_TYPE.ADDITIVE_SYNC || loadType == LOAD_TYPE.ADDITIVE_ASYNC;


        /// <summary>
        /// Defaults to asynchronous single-scene loading.
        /// </summary>
        public LOAD_TYPE loadType = LOAD_TYPE.ASYNC;
    }
}
