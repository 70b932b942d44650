using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zenject;
using zaltanix.kernel;

namespace Player
{
    /// <summary>
    /// What the scenes hold beside the other parts: the boot's TaskLoadBundles (the static data's
    /// bundles for this platform, a "local" one read from the app's files) and the market's
    /// TaskEnableInactivityCheck (the RestartManager's inactivity check is on in the market); the
    /// project's pooled views by type (DIControllerInstaller, initialized by the boot's
    /// TaskInitControllers); the market's world sign (TextLocalizeWorldLabel); the world camera's touch input
    /// (CameraInputHandler); the default loading screen; the evolution animation and the
    /// evolutions' decorations scenes (TaskLoadDecorations in the market's enter tasks).
    /// </summary>
    public class ScenesPart : HostPart
    {
        public override int Order { get { return 400; } }

        public override void BindProject(DiContainer container, Transform project)
        {
            // The default loading screen (KernelSettings.defaultLoadingScreenName), a DoozyUI
            // element of the project's UI that the Kernel shows between two non-initial scenes.
            var loading = new GameObject(Host.KernelSettings.defaultLoadingScreenName);
            loading.transform.SetParent(project.Find("UI"), false);
            loading.AddComponent<DoozyUI.UIElement>().startHidden = true;
            loading.AddComponent<zaltanix.game.ui.DefaultLoadingScreen>();

            // The evolutions' decorations scenes (evolutions[n].scene), loaded beside the market.
            System.Action<string> buildScene = UnityEngine.SceneManagement.SceneManager.sceneBuilder;
            UnityEngine.SceneManagement.SceneManager.sceneBuilder = name =>
            {
                if (name.StartsWith(DecorationsScenePrefix)) BuildDecorationsScene(name);
                else buildScene(name);
            };
        }

        public const string DecorationsScenePrefix = "decorations_";

        /// <summary>A decorations scene: its art root, the camera bounds MarketView looks up and its
        /// evolution's visual setup (the data's prefab prefix of the evolution whose scene it is).</summary>
        private void BuildDecorationsScene(string name)
        {
            var root = new GameObject(name);
            var evolutions = Host.Container.Resolve<Zaltanix.IdleMarket.Model.MarketGameStaticModel>();
            for (int i = 0; i < evolutions.EvolutionCounts; i++)
            {
                if (evolutions.GetMarketEvolutionFor(i).scene != name) continue;
                var setup = new GameObject("EvolutionVisualsSetup");
                setup.transform.SetParent(root.transform, false);
                setup.AddComponent<Zaltanix.IdleMarket.Evolution.EvolutionVisualsSetup>().PrefabPrefix = evolutions.GetMarketEvolutionFor(i).prefabPrefix;
                break;
            }
            Corner(root.transform, "cameraBound1", new Vector3(-25f, 0f, -25f));
            Corner(root.transform, "cameraBound2", new Vector3(25f, 0f, 25f));
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            var controllers = new GameObject("PooledControllers");
            controllers.transform.SetParent(project, false);
            var byType = controllers.AddComponent<PooledByTypeController>();
            byType.Pools = new[] { new PoolByTypeNode { Type = "user", Pool = Pool<zaltanix.corebase.user.UserView>(controllers.transform, "UserViews") } };
            var installer = project.gameObject.AddComponent<zaltanix.game.DIControllerInstaller>();
            installer.pooledByTypeController = byType;
            context.Installers.Add(installer);
        }

        /// <summary>A pool of views made from an inactive template, as a prefab would hold it.</summary>
        private static GenericPooledController Pool<T>(Transform parent, string name) where T : Component
        {
            var poolObject = new GameObject(name);
            poolObject.transform.SetParent(parent, false);
            var template = new GameObject(name + "Prefab");
            template.transform.SetParent(poolObject.transform, false);
            template.SetActive(false);
            template.AddComponent<T>();
            var pool = poolObject.AddComponent<ObjectPool>();
            pool.prefab = template;
            pool.initialSize = 1;
            pool.container = poolObject.transform;
            return poolObject.AddComponent<GenericPooledController>();
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            var sign = new GameObject("MarketSign");
            sign.transform.SetParent(root, false);
            sign.AddComponent<TextMeshPro>();
            sign.AddComponent<zaltanix.ui.TextLocalizeWorldLabel>().key = "TITLE_0";

            BuildEvolutionAnimation(root);

            // The world camera pans on a swipe and zooms on a pinch, inside the market's corners.
            Transform camera = root.GetComponentInChildren<Zaltanix.IdleMarket.Utils.CameraMovementController>(true).transform;
            camera.GetComponent<Camera>().orthographicSize = 18f;
            var input = camera.gameObject.AddComponent<Zaltanix.IdleMarket.Utils.CameraInputHandler>();
            input.BottomLeftPoint = Corner(root, "CameraBottomLeft", new Vector3(-30f, 0f, -30f));
            input.TopRightPoint = Corner(root, "CameraTopRight", new Vector3(30f, 0f, 30f));
        }

        /// <summary>The evolution animation: a timeline (PlayableDirector) over the sky, the city
        /// rows and the labels, with each evolution's visuals.</summary>
        private static void BuildEvolutionAnimation(Transform root)
        {
            var animation = new GameObject("EvolutionAnimation");
            animation.transform.SetParent(root, false);
            animation.AddComponent<UnityEngine.Playables.PlayableDirector>();
            var controller = animation.AddComponent<Zaltanix.IdleMarket.Evolution.EvolutionAnimationController>();
            var rows = new MeshFilter[3];
            for (int i = 0; i < rows.Length; i++) rows[i] = Named(animation.transform, "CityRow" + i).AddComponent<MeshFilter>();
            var visuals = new Zaltanix.IdleMarket.Evolution.EvolutionAnimationController.EvolutionLevelVisuals[3];
            for (int level = 0; level < visuals.Length; level++)
            {
                visuals[level].Level = level;
                visuals[level].Sky = Resources.Load<Sprite>("Evolution/sky_" + level);
                visuals[level].Mesh = new Mesh { name = "city_" + level };
            }
            Set(controller, "_sky", Named(animation.transform, "Sky").AddComponent<SpriteRenderer>());
            Set(controller, "_cityRows", rows);
            Set(controller, "_cityNameLabel", Named(animation.transform, "EvolutionCityName").AddComponent<TextMeshProUGUI>());
            Set(controller, "_multiplierLabel", Named(animation.transform, "EvolutionMultiplier").AddComponent<TextMeshProUGUI>());
            Set(controller, "_openingLabel", Named(animation.transform, "EvolutionOpening").AddComponent<TextMeshPro>());
            Set(controller, "_visuals", visuals);
        }

        private static GameObject Named(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        private static Transform Corner(Transform root, string name, Vector3 position)
        {
            var corner = new GameObject(name);
            corner.transform.SetParent(root, false);
            corner.transform.position = position;
            return corner.transform;
        }

        /// <summary>Leaving the market unloads the evolutions' decorations scenes beside it (the
        /// enter tasks load the current one again).</summary>
        public override void AddMarketExitTasks(List<TaskSpec> tasks)
        {
            var evolutions = Host.Container.TryResolve<Zaltanix.IdleMarket.Model.MarketGameStaticModel>();
            for (int i = 0; evolutions != null && i < evolutions.EvolutionCounts; i++)
            {
                string scene = evolutions.GetMarketEvolutionFor(i).scene;
                tasks.Add(new TaskSpec("TaskUnload_" + scene, typeof(TaskUnloadScene)) { Setup = t => ((TaskUnloadScene)t).sceneName = scene });
            }
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitControllers", typeof(zaltanix.game.TaskInitControllers)));
            // The static model is filled from the login reply's data bundle.
            tasks.Add(new TaskSpec("TaskLoadBundles", typeof(TaskLoadBundles), "TaskLoginOrRegister"));
        }

        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskLoadDecorations", typeof(Zaltanix.IdleMarket.Tasks.TaskLoadDecorations)));
            tasks.Add(new TaskSpec("TaskEnableInactivityCheck", typeof(TaskEnableInactivityCheck)));
        }
    }
}
