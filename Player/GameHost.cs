using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using zaltanix.kernel;
using zaltanix.taskmanager;

namespace Player
{
    /// <summary>What the host starts with.</summary>
    public class HostOptions
    {
        /// <summary>The game server the client calls (the stand-in on this machine).</summary>
        public string ServerUrl;

        /// <summary>The file PlayerPrefs are kept in (null: in memory, a new device each start).</summary>
        public string PrefsFile;

        /// <summary>The file the server stand-in started in this process keeps its users, sessions, saves, clans, friends and inboxes in (null: in memory).</summary>
        public string ServerStateFile;

        /// <summary>The game's platform as Unity would report it: the Android build the game ships as.</summary>
        public RuntimePlatform Platform = RuntimePlatform.Android;
    }

    /// <summary>One task of a task graph as a scene would hold it: a child object with its Task.</summary>
    public class TaskSpec
    {
        public string Name;
        public Type Type;
        public string[] Dependencies = new string[0];
        public bool IsBoot = true;
        public Action<Task> Setup;

        public TaskSpec(string name, Type type, params string[] dependencies)
        {
            Name = name;
            Type = type;
            Dependencies = dependencies;
        }
    }

    /// <summary>
    /// Plays Unity's part: creates the settings assets and the boot scene's objects, runs the
    /// installers into the container, injects every object (the tasks before the Kernel, whose
    /// inject method starts the boot), builds each scene's objects when the SceneManager loads it,
    /// and runs the frame loop.
    /// </summary>
    public sealed partial class GameHost : IDisposable
    {
        public const string BootSceneName = "Boot";
        public const string MarketSceneName = "Market";
        public const int BootSceneId = 0;
        public const int MarketSceneId = 1;

        public static GameHost Current { get; private set; }

        public HostOptions Options { get; private set; }

        /// <summary>The project container (Zenject's ProjectContext).</summary>
        public DiContainer Container { get; private set; }

        public Kernel Kernel { get; private set; }

        public KernelSettings KernelSettings { get; private set; }

        public TaskManagerSettings TaskManagerSettings { get; private set; }

        private readonly Dictionary<string, DiContainer> _sceneContainers = new Dictionary<string, DiContainer>();

        private readonly Dictionary<string, Action<Transform, DiContainer>> _sceneBuilders = new Dictionary<string, Action<Transform, DiContainer>>();

        /// <summary>Each part of the game joins the start through one HostPart (Player/Parts).</summary>
        private readonly List<HostPart> _parts;

        private GameHost(HostOptions options)
        {
            Options = options ?? new HostOptions();
            _parts = typeof(GameHost).Assembly.GetTypes()
                .Where(t => typeof(HostPart).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (HostPart)Activator.CreateInstance(t))
                .OrderBy(p => p.Order).ThenBy(p => p.GetType().Name).ToList();
            foreach (HostPart part in _parts) part.Host = this;
        }

        /// <summary>Starts the game: everything the boot scene holds is made and injected; the
        /// boot tasks then run on the frame loop.</summary>
        public static GameHost Start(HostOptions options = null)
        {
            Current?.Dispose();
            PlayerPrefs.file = options?.PrefsFile;
            EngineLoop.Reset();
            var host = new GameHost(options);
            Current = host;
            host.Boot();
            return host;
        }

        private void Boot()
        {
            Application.platform = Options.Platform;
            Application.isEditor = false;
            UnityEngine.Debug.isDebugBuild = true;

            _sceneBuilders[BootSceneName] = BuildBootScene;
            _sceneBuilders[MarketSceneName] = BuildMarketScene;
            SceneManager.buildScenes = new List<string> { BootSceneName, MarketSceneName };
            SceneManager.sceneBuilder = BuildScene;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.OpenStartScene(BootSceneName);

            Container = new DiContainer();
            Container.BindInstance(Container).WithId("MainContainer");
            EngineLoop.BeforeUpdate += TickContainers;

            var projectObject = new GameObject("ProjectContext");
            UnityEngine.Object.DontDestroyOnLoad(projectObject);
            var projectContext = projectObject.AddComponent<ProjectContext>();
            projectContext.Container = Container;
            ProjectContext.Instance = projectContext;

            var kernelRoots = new List<GameObject>();
            using (EngineLoop.DeferLifecycle())
            {
                CreateSettings();
                BindProject(projectObject.transform);
                InstallProject(projectContext);

                Kernel = BuildKernel(kernelRoots);
                Container.BindInstance(Kernel);

                var sceneRoot = new GameObject(BootSceneName);
                BuildBootScene(sceneRoot.transform, Container);

                Container.ResolveRoots();

                // The tasks and every other object first: the Kernel's inject method starts the
                // boot, whose tasks read their settings at once.
                foreach (GameObject root in GameObject.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).Distinct().ToArray())
                {
                    foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                    {
                        if (mb != Kernel) Container.Inject(mb);
                    }
                }
                Container.Inject(Kernel);
            }
        }

        private void CreateSettings()
        {
            KernelSettings = ScriptableObject.CreateInstance<KernelSettings>();
            KernelSettings.initialSceneId = BootSceneId;
            KernelSettings.defaultLoadingScreenName = "LoadingScreen";
            KernelSettings.scenes = new[]
            {
                new SceneModel { sceneName = BootSceneName, id = BootSceneId, sceneControllerName = "BootSC", loadType = SceneModel.LOAD_TYPE.ASYNC },
                new SceneModel { sceneName = MarketSceneName, id = MarketSceneId, sceneControllerName = "MarketSC", loadType = SceneModel.LOAD_TYPE.ADDITIVE_ASYNC },
            };
            Container.BindInstance(KernelSettings);

            TaskManagerSettings = ScriptableObject.CreateInstance<TaskManagerSettings>();
            Container.BindInstance(TaskManagerSettings);

            foreach (HostPart part in _parts) part.CreateSettings(Container);
        }

        private void BindProject(Transform project)
        {
            Container.BindAllInterfacesAndSelf<Zaltanix.Kernel.GlobalMessageBus>().To<Zaltanix.Kernel.GlobalMessageBus>().AsSingle();
            // The local player's model, which the scene's objects share.
            Container.Bind<zaltanix.corebase.user.UserModel>().WithId("localplayer").AsSingle();
            Container.Bind<zaltanix.corebase.user.UserModel>().FromResolve("localplayer");
            Container.Bind<zaltanix.json.IJsonSystem>().To<zaltanix.json.JsonSystem>().AsSingle();

            var ui = new GameObject("UI");
            ui.transform.SetParent(project, false);
            Container.BindInstance(ui.AddComponent<zaltanix.ui.MenuController>());
            Container.BindInstance(ui.AddComponent<zaltanix.ui.MenuProvider>());
            Container.BindInstance(ui.AddComponent<zaltanix.input.FilteredInputModule>());
            var popupBackground = new GameObject("PopupBackground");
            popupBackground.transform.SetParent(ui.transform, false);
            popupBackground.SetActive(false);
            Container.BindInstance(popupBackground.AddComponent<zaltanix.ui.PopupBackground>());
            var uiSettings = ScriptableObject.CreateInstance<zaltanix.ui.UISettings>();
            uiSettings.menus = new zaltanix.ui.MenuModel[0];
            Container.BindInstance(uiSettings);

            foreach (HostPart part in _parts) part.BindProject(Container, project);
        }

        private void InstallProject(ProjectContext context)
        {
            foreach (HostPart part in _parts) part.AddProjectInstallers(context, context.transform);
            context.Install();
        }

        /// <summary>The Kernel with its TaskManager and one child per boot task.</summary>
        private Kernel BuildKernel(List<GameObject> roots)
        {
            var kernelObject = new GameObject("Kernel");
            UnityEngine.Object.DontDestroyOnLoad(kernelObject);
            var kernel = kernelObject.AddComponent<Kernel>();
            kernel.tasks = BuildTaskManager(kernelObject.transform, "BootTasks", BootTasks());
            roots.Add(kernelObject);
            return kernel;
        }

        /// <summary>The boot task graph.</summary>
        public List<TaskSpec> BootTasks()
        {
            var tasks = new List<TaskSpec>
            {
                new TaskSpec("TaskInitLocale", typeof(TaskInitLocale)),
            };
            foreach (HostPart part in _parts) part.AddBootTasks(tasks);
            tasks.Add(new TaskSpec("TaskEnterInitialScene", typeof(TaskEnterInitialScene), tasks.Where(t => t.IsBoot).Select(t => t.Name).ToArray()));
            return tasks;
        }

        /// <summary>Makes a TaskManager whose task container holds one child per task.</summary>
        public static TaskManager BuildTaskManager(Transform parent, string name, List<TaskSpec> specs)
        {
            var managerObject = new GameObject(name);
            managerObject.transform.SetParent(parent, false);
            var manager = managerObject.AddComponent<TaskManager>();
            var container = new GameObject(name + "Container");
            container.transform.SetParent(managerObject.transform, false);
            manager.taskContainer = container;

            var byName = new Dictionary<string, Task>();
            foreach (TaskSpec spec in specs)
            {
                var taskObject = new GameObject(spec.Name);
                taskObject.transform.SetParent(container.transform, false);
                var task = (Task)taskObject.AddComponent(spec.Type);
                task.isBoot = spec.IsBoot;
                byName[spec.Name] = task;
            }
            foreach (TaskSpec spec in specs)
            {
                Task task = byName[spec.Name];
                task.dependencies = spec.Dependencies.Where(byName.ContainsKey).Select(d => byName[d]).ToArray();
                spec.Setup?.Invoke(task);
            }
            return manager;
        }

        private void BuildScene(string sceneName)
        {
            Action<Transform, DiContainer> builder;
            if (!_sceneBuilders.TryGetValue(sceneName, out builder))
            {
                Debug.LogError("The Player has no scene named " + sceneName);
                return;
            }

            // A scene's objects live in a sub-container of the project's (Zenject's SceneContext).
            DiContainer container = sceneName == BootSceneName ? Container : new DiContainer(Container);
            using (EngineLoop.DeferLifecycle())
            {
                var root = new GameObject(sceneName);
                if (container != Container)
                {
                    _sceneContainers[sceneName] = container;
                    var context = root.AddComponent<SceneContext>();
                    context.Container = container;
                }
                builder(root.transform, container);
                context(root)?.Install();
                container.ResolveRoots();
                container.InjectGameObject(root);
            }
        }

        private static SceneContext context(GameObject root)
        {
            return root.GetComponent<SceneContext>();
        }

        /// <summary>The market scene, once loaded over the boot scene, is the active one, as in the
        /// game's build: what its objects instantiate with no parent (the market art) lives in it and
        /// not in the boot scene, which is unloaded under it.</summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == MarketSceneName) SceneManager.SetActiveScene(scene);
        }

        private void OnSceneUnloaded(Scene scene)
        {
            _sceneContainers.Remove(scene.name);
        }

        private void TickContainers()
        {
            Container.Tick();
            foreach (DiContainer c in _sceneContainers.Values.ToArray()) c.Tick();
        }

        /// <summary>The boot scene: its SceneController, whose enter tasks take the game to the market.</summary>
        private void BuildBootScene(Transform root, DiContainer container)
        {
            var controllerObject = new GameObject("BootSC");
            controllerObject.transform.SetParent(root, false);
            var controller = controllerObject.AddComponent<SceneController>();
            controller.enterTasks = BuildTaskManager(controllerObject.transform, "EnterTasks", BootSceneEnterTasks());
            controller.exitTasks = BuildTaskManager(controllerObject.transform, "ExitTasks", new List<TaskSpec>());
            foreach (HostPart part in _parts) part.BuildBootScene(root, container);
        }

        public List<TaskSpec> BootSceneEnterTasks()
        {
            // The task that takes the game on to the market; a part may put its own in its place.
            var tasks = new List<TaskSpec>
            {
                new TaskSpec("TaskEnterMarket", typeof(TaskEnterScene)) { Setup = t => ((TaskEnterScene)t).sceneId = MarketSceneId },
            };
            foreach (HostPart part in _parts) part.AddBootSceneEnterTasks(tasks);
            return tasks;
        }


        /// <summary>The market scene: its SceneController with the enter and exit task graphs, and
        /// the objects the scene holds.</summary>
        private void BuildMarketScene(Transform root, DiContainer container)
        {
            var controllerObject = new GameObject("MarketSC");
            controllerObject.transform.SetParent(root, false);
            var controller = controllerObject.AddComponent<SceneController>();
            var enter = new List<TaskSpec>();
            foreach (HostPart part in _parts) part.AddMarketEnterTasks(enter);
            var exit = new List<TaskSpec>();
            foreach (HostPart part in _parts) part.AddMarketExitTasks(exit);
            controller.enterTasks = BuildTaskManager(controllerObject.transform, "EnterTasks", enter);
            controller.exitTasks = BuildTaskManager(controllerObject.transform, "ExitTasks", exit);
            foreach (HostPart part in _parts) part.BuildMarketScene(root, container);
        }

        /// <summary>Runs the frame loop for the given simulated seconds.</summary>
        public void Wait(float seconds)
        {
            EngineLoop.Run(seconds);
        }

        /// <summary>Runs frames until the condition holds (or the time runs out).</summary>
        public bool WaitUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            return EngineLoop.RunUntil(condition, maxSeconds);
        }

        /// <summary>The scene the kernel is in, once no switch is running.</summary>
        public bool IsInScene(int sceneId)
        {
            return Kernel != null && Kernel.currentScene != null && Kernel.currentScene.id == sceneId && !Kernel.changingMainScene;
        }

        /// <summary>True once the boot reached the market and its enter tasks completed.</summary>
        public bool MarketEntered
        {
            get
            {
                if (!IsInScene(MarketSceneId)) return false;
                SceneController controller = Kernel.currentScene.sceneController;
                return controller != null && controller.enterTasks.bootCompleted;
            }
        }

        public DiContainer SceneContainer(string sceneName)
        {
            DiContainer c;
            return _sceneContainers.TryGetValue(sceneName, out c) ? c : null;
        }

        /// <summary>A component of an active object of the loaded scenes.</summary>
        public T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>The game quits: Unity sends OnApplicationQuit, the calls it made are sent, then the game ends.</summary>
        public void Quit()
        {
            Application.SendQuit();
            Wait(1f);
            Dispose();
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            // Then the contexts go: Zenject disposes what they bound (static hooks such as the log's).
            foreach (DiContainer c in _sceneContainers.Values) c.Dispose();
            Container?.Dispose();
            ProjectContext.Instance = null;
            if (Current == this) Current = null;
        }
    }
}
