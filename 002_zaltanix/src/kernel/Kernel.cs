/*
 * Drives boot and main-scene switching as a single MonoBehaviour. On injection it claims the
 * static instance, matches the active Unity scene against KernelSettings and starts the boot
 * TaskManager; when boot finishes, the current scene's controller is entered. EnterScene sends
 * additive scenes without a controller name to a plain load. Every other scene goes into one
 * ExitAndEnterMainScene coroutine, which shows a loading screen, runs the old scene's exit tasks,
 * hides UI, loads the new scene and runs its enter tasks. changingMainScene and
 * enterMainSceneLocked are the shared state that callers and tasks poll to avoid overlapping
 * switches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DoozyUI;
using zaltanix.ui;
using zaltanix.corebase;
using zaltanix.corebase.user;

namespace zaltanix.kernel
{
    using corebase;
    using UnityEngine;
    using UnityEngine.Profiling;
    using UnityEngine.SceneManagement;
    using taskmanager;
    using Zenject;

    /// <summary>
    /// The Kernel component is used to launch the boot tasks and also manage the kernel settings.
    /// </summary>
    public class Kernel : MonoBehaviour
    {
        /// <summary>
        /// Holds the first Kernel that finished injection; any later instance sees it set and
        /// destroys itself in OnInject.
        /// </summary>
        protected static Kernel instance { get; set; }

        /// <summary>
        /// Boot task list; StartTasksAndWait polls its bootCompleted flag once per frame before
        /// entering the current scene.
        /// </summary>
        public TaskManager tasks;

        [HideInInspector]
        [Inject]
        public KernelSettings settings;

        /// <summary>
        /// Set from the active Unity scene at injection. It is then replaced by the target scene at
        /// the very start of each main-scene switch, before loading finishes.
        /// </summary>
        public SceneModel currentScene { get; private set; }

        /// <summary>
        /// The scene that was current when the latest main-scene switch began; RestartScene falls
        /// back to it when a switch is aborted.
        /// </summary>
        public SceneModel previousScene { get; private set; }

        /// <summary>
        /// Is the kernel already changing the main scene?
        /// </summary>
        public bool changingMainScene { get; private set; }

        [Inject(Id = "localplayer")]
        public UserModel player;

        [Inject]
        public IGameStaticModel gameData;

        [Inject]
        private MenuController _menuController;

        /// <summary>
        /// Request the kernel to change the scene using the defined scene identifier in kernel settings.
        /// </summary>
        /// <param name="sceneId"></param>
        /// <param name="loadingScreen"></param>
        public void EnterScene(int sceneId, LoadingScreen loadingScreen = null)
        {
            // Linear lookup in settings.scenes; an unknown id yields null, and the request is only
            // logged with no scene change.
            SceneModel nextScene = settings.GetSceneById(sceneId);

            if (nextScene != null)
            {
                EnterScene(nextScene, loadingScreen);
            }
            else
            {
                Debug.LogError("The scene doesn't exist, id: " + sceneId);
            }
        }

        /// <summary>
        /// Request the kernel to change the current scene
        /// </summary>
        /// <param name="newScene">The scene model for the new scene</param>
        public void EnterScene(SceneModel newScene, LoadingScreen loadingScreen = null)
        {
            // If the scene controller name is defined, enter as main scene; otherwise, enter as a secondary scene.
            if (string.IsNullOrEmpty(newScene.sceneControllerName) && newScene.isAdditive)
            {
                // Both tests must hold, so an additive scene that still names a controller takes
                // the main-scene path below. Secondary loads ignore the lock and the loading
                // screen and leave currentScene untouched.
                StartCoroutine(EnterSecondaryScene(newScene));
            }
            else
            {
                // The lock is held from the start of a switch until the new scene has loaded, so
                // requests in that window are dropped, not queued.
                if (enterMainSceneLocked)
                {
                    Debug.LogError("EnterScene ignored, already changing scene");
                    return;
                }

                // After the lock is released the old switch may still be running the new scene's
                // enter tasks; that coroutine is stopped here and replaced by the new one.
                if (_exitAndEnterSceneCoroutine != null)
                {
                    StopCoroutine(_exitAndEnterSceneCoroutine);
                    _exitAndEnterSceneCoroutine = null;
                }

                _exitAndEnterSceneCoroutine = StartCoroutine(ExitAndEnterMainScene(newScene, loadingScreen));
            }
        }

        /// <summary>
        /// Restarts the current active scene
        /// </summary>
        public void RestartScene()
        {
            // Aborting a switch in progress clears the flags so the new EnterScene is not refused;
            // previousScene then holds the scene being left.
            if (changingMainScene)
            {
                if (_exitAndEnterSceneCoroutine != null)
                {
                    StopCoroutine(_exitAndEnterSceneCoroutine);
                    _exitAndEnterSceneCoroutine = null;
                }

                changingMainScene = false;
                enterMainSceneLocked = false;

                EnterScene(previousScene);
            }
            else
            {
                // If the scene is still loaded when the switch checks it, it is not reloaded: only
                // its exit tasks and then its enter tasks run again.
                EnterScene(currentScene);
            }
        }

        /// <summary>
        /// The loading screen calls this once it is shown; ExitAndEnterMainScene stays in its wait
        /// loop until it is called.
        /// </summary>
        public void MarksLoadingScreenAsShown()
        {
            _isLoadingScreenShown = true;
        }

        /// <summary>
        /// Internal coroutine launched when loading a new main scene
        /// </summary>
        /// <param name="newScene"></param>
        /// <returns></returns>
        private IEnumerator ExitAndEnterMainScene(SceneModel newScene, LoadingScreen loadingScreen)
        {
            // Both flags go up together. enterMainSceneLocked drops once loading ends;
            // changingMainScene drops only after the enter tasks have run and the loading screen
            // is hidden.
            changingMainScene = true;
            enterMainSceneLocked = true;

            // Update the current scene references
            previousScene = currentScene;
            previousScene.loadProgress = 0f;

            currentScene = newScene;

            UIElement loadingElement = null;
            var previousSceneIsInitial = (previousScene.id == settings.initialSceneId);

            // A caller-supplied screen is always used. Otherwise the default is picked only when
            // neither side is the initial scene: with initial id 1, switching 1→2 or 2→1 shows no
            // screen, while 2→3 shows the default.
            if (loadingScreen == null &&
                !previousSceneIsInitial &&
                newScene.id != settings.initialSceneId)
            {
                loadingScreen = settings.defaultLoadingScreen;
            }

            // Single scene loading could be used for the first scene only, show loading screen and preload new scenes
            if (loadingScreen != null)
            {
                loadingElement = loadingScreen.GetComponent<UIElement>();

                loadingElement.startHidden = false;

                loadingElement.gameObject.SetActive(true);
                loadingElement.Show(false);
                // The old scene's exit tasks start only after MarksLoadingScreenAsShown has set
                // this flag.
                while (!_isLoadingScreenShown)
                {
                    yield return null;
                }
            }

            // Exit current scene
            SceneController sceneController = previousScene.sceneController;

            if (sceneController != null)
            {
                // Waits until the old scene's exit TaskManager reports bootCompleted; the
                // sceneController lookup yields null and logs an error when no GameObject has the
                // controller name.
                yield return sceneController.ExitAndWait();
            }

            // Leaving the initial scene skips closing menus and hiding UI entirely.
            if (!previousSceneIsInitial)
            {
                string menuName = null;
                // With a loading menu, only popups are closed so that menu can stay open; without
                // one, every menu is closed at once.
                if (loadingScreen != null && loadingScreen.loadingMenu != null)
                {
                    menuName = loadingScreen.loadingMenu.name;
                    _menuController.CloseAllPopupsNow();
                }
                else
                {
                    _menuController.CloseAllNow();
                }

                // Hide all UI elements (except the loading screen)
                List<string> visibleUIElementElementNames = UIManager.GetVisibleUIElementElementNames();

                if (visibleUIElementElementNames != null)
                {
                    string loadingName = null;
                    if (loadingScreen != null)
                    {
                        loadingName = loadingScreen.name;
                    }

                    for (int i = 0; i < visibleUIElementElementNames.Count; i++)
                    {
                        string elementName = visibleUIElementElementNames[i];
                        // Every visible element is hidden except those named like the loading
                        // screen or its loading menu.
                        if (elementName != loadingName && elementName != menuName)
                        {
                            UIManager.HideUiElement(elementName, true, true);
                        }
                    }
                }

                UIManager.ClearNavigationHistory();
            }

            // Unreferenced assets are unloaded and a garbage collection is forced before the next
            // scene is loaded.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // Load new scene only if it isn't already loaded
            if (!SceneManager
                .GetSceneByName(newScene.sceneName)
                .isLoaded)
            {
                if (loadingScreen != null)
                {
                    // Update new scene loading progress using the loading screen UI
                    SceneModel scene = newScene;
                    // Started without waiting. SceneLoad sets loadProgress to 0, feeds it async
                    // progress and sets it to 1 when done, which ends the polling loop; a SYNC
                    // scene reaches 1 before StartCoroutine returns.
                    StartCoroutine(SceneLoad.LoadScene(scene));
                    while (scene.loadProgress < 1f)
                    {
                        loadingScreen.SetProgress(scene.loadProgress);
                        yield return null;
                    }

                    // The last value polled inside the loop was below 1, so the bar is filled
                    // explicitly.
                    loadingScreen.SetProgress(1f);
                }
                else
                {
                    yield return StartCoroutine(SceneLoad.LoadScene(newScene));
                }
            }

            // Released before the enter tasks run, so from here a new EnterScene is accepted and
            // would stop this coroutine.
            enterMainSceneLocked = false;

            // Entering the initial scene skips its enter tasks here.
            if (newScene.id != settings.initialSceneId)
            {
                // Enter the new scene
                SceneController newSceneController = newScene.sceneController;
                if (newSceneController != null)
                {
                    yield return newSceneController.EnterAndWait();
                }
            }

            // Clear the loading screen
            if (loadingElement != null)
            {
                loadingElement.Hide(false);
            }

            // Reset for the next switch, so each loading screen must report being shown again.
            _isLoadingScreenShown = false;
            newScene.loadProgress = 0f;

            changingMainScene = false;
        }

        private IEnumerator EnterSecondaryScene(SceneModel newScene)
        {
            // SceneLoad picks sync or async and additive or single mode from the model's loadType.
            yield return SceneLoad.LoadScene(newScene);
        }

        /// <summary>
        /// Asynchronous kernel boot, can wait for multiple tasks at boot time
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartTasksAndWait()
        {
            // Completion is detected only by polling bootCompleted once per frame.
            tasks.StartTasks();

            while (!tasks.bootCompleted)
            {
                yield return null;
            }

            try
            {
                // currentScene is the model OnInject found for the active Unity scene; it is null
                // when that scene is missing from settings.
                if (currentScene == null)
                {
                    Debug.LogError("Missing reference to the current scene model in kernel");
                }
                else if (currentScene.sceneController == null)
                {
                    Debug.LogError("Missing reference to the Scene Controller in the scene model named " +
                                   currentScene.sceneName);
                }
                else
                {
                    // Enter starts the scene's enter tasks without waiting for them.
                    currentScene.sceneController.Enter();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Unable to enter current scene from kernel with error:\n" + e.Message + "\n" + e.StackTrace);
            }
        }

        public void StartTasks()
        {
            // Each call starts a new coroutine and overwrites the handle, so StopTasks can stop
            // only the latest one.
            _startTasksAndWaitCoroutine = StartCoroutine(StartTasksAndWait());
        }

        public void StopTasks()
        {
            if (_startTasksAndWaitCoroutine != null)
            {
                StopCoroutine(_startTasksAndWaitCoroutine);
                _startTasksAndWaitCoroutine = null;
            }

            if (tasks != null)
            {
                tasks.StopTasks();
            }

            // Also halts any enter or exit tasks of the current scene's controller, which is
            // looked up by name.
            if (currentScene != null && currentScene.sceneController != null)
            {
                currentScene.sceneController.StopTasks();
            }
        }

        /// <summary>
        /// True during the load phase of a main switch; EnterScene refuses main switches while it
        /// is set.
        /// </summary>
        public bool enterMainSceneLocked { get; private set; }

        private Coroutine _exitAndEnterSceneCoroutine;
        private Coroutine _startTasksAndWaitCoroutine;

        /// <summary>
        /// Set by MarksLoadingScreenAsShown and cleared at the end of each main switch.
        /// </summary>
        private bool _isLoadingScreenShown;

        [Inject]
        private void OnInject()
        {
            // Runs before the duplicate check, so even a duplicate instance keeps the screen
            // awake.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // The first injected Kernel wins; a later one destroys its GameObject at once and
            // returns before touching currentScene or tasks.
            if (instance != null && instance != this)
            {
                Debug.Log("Duplicated Kernel instance removed.");
                DestroyImmediate(gameObject);
                return;
            }

            instance = this;

            // Requests ten times the current temp allocator size.
            Profiler.SetTempAllocatorRequestedSize(Profiler.GetTempAllocatorSize() * 10);

            // Load the current loaded scene as the initial scene
            string initialSceneName = SceneManager.GetActiveScene().name;
            // Matched by name, because only the Unity scene name is known at this point.
            currentScene = settings.GetSceneByName(initialSceneName);

            if (currentScene == null)
            {
                Debug.LogWarning(
                    "The initial scene isn't defined in KernelSettings. Add it to fix the error.");
            }

            // autoStartTasks is fixed to true in KernelSettings, so boot always starts here for
            // the surviving instance.
            if (settings.autoStartTasks)
            {
                StartTasks();
            }
        }
    }
}
