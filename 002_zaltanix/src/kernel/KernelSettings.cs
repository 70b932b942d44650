/*
 * ScriptableObject asset holding kernel configuration: the list of SceneModels with lookups by id,
 * name and index, the initial scene id, the default loading screen name, and the timeout limits
 * RestartManager reads. Several settings are fixed expression-bodied values rather than serialized
 * fields, so the inspector cannot change them.
 */
using System.Collections.Generic;
using zaltanix.corebase;
using DoozyUI;
using UnityEngine;

namespace zaltanix.kernel
{
    [CreateAssetMenu(fileName = "KernelSettings", menuName = "Zaltanix/Kernel Settings")]
    public class KernelSettings : ScriptableObject
    {
        public enum LANGUAGE_CODE
        {
            DISABLED,
            ES,
            EN,
            DE,
            PT,
            RU,
            IT,
            FR,
            ZH,
            ZH_TW,
        }

        /// <summary>
        /// Always DISABLED, and not serialized.
        /// </summary>
        public LANGUAGE_CODE forcedLanguage => LANGUAGE_CODE.DISABLED;
        /// <summary>
        /// Fixed at 0.
        /// </summary>
        public int forceTimeElapsed => 0;
        
        /// <summary>
        /// Seconds. RestartManager restarts when more server time than this passed while the app
        /// was paused; 61 s away against the default 60 triggers a restart.
        /// </summary>
        public float maxMinimizedDuration = 60;
        /// <summary>
        /// Seconds without a touch on iOS or Android before RestartManager starts its inactivity
        /// tasks.
        /// </summary>
        public float maxInactivityDuration = 60;

        public bool BlockCallOnInvalidSession => _blockCallOnInvalidSession;

        [SerializeField] private bool _blockCallOnInvalidSession = true;

        /// <summary>
        /// Resolved on every read: the first UIElement named defaultLoadingScreenName that carries
        /// a LoadingScreen component, or null when none does or UIManager returns null.
        /// </summary>
        public LoadingScreen defaultLoadingScreen
        {
            get
            {
                List<UIElement> elements = UIManager.GetUiElements(defaultLoadingScreenName);

                if (elements != null)
                {
                    for (int i = 0; i < elements.Count; i++)
                    {
                        LoadingScreen loadingScreen = elements[i].GetComponent<LoadingScreen>();
                        if (loadingScreen != null)
                        {
                            return loadingScreen;
                        }
                    }
                }

                return null;
            }
        }

        public bool autoStartTasks => true;

        /// <summary>
        /// The scene that the kernel will open automatically after the boot tasks.
        /// This usually is the first logo scene.
        /// </summary>
        public int initialSceneId;

        public string defaultLoadingScreenName;

        /// <summary>
        /// Array of available scenes that can be loaded automatically by Kernel.
        /// </summary>
        public SceneModel[] scenes;

        public SceneModel GetSceneById(int id)
        {
            // The first match wins when ids repeat; returns null when none matches.
            for (int i = 0; i < scenes.Length; i++)
            {
                var scene = scenes[i];
                if (scene.id == id)
                {
                    return scene;
                }
            }

            return null;
        }

        public SceneModel GetSceneByName(string sceneName)
        {
            for (int i = 0; i < scenes.Length; i++)
            {
                var scene = scenes[i];
                if (scene.sceneName == sceneName)
                {
                    return scene;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when no id matches.
        /// </summary>
        public int GetSceneIndexById(int id)
        {
            int count = scenes.Length;
            for (int i = 0; i < count; i++)
            {
                SceneModel sceneModel = scenes[i];
                if (sceneModel.id == id)
                {
                    return i;
                }
            }

            return 0;
        }
    }
}
