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
    /// (CameraInputHandler); the default loading screen.
    /// </summary>
    public class GapsPart : HostPart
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

            // The world camera pans on a swipe and zooms on a pinch, inside the market's corners.
            Transform camera = root.GetComponentInChildren<Zaltanix.IdleMarket.Utils.CameraMovementController>(true).transform;
            camera.GetComponent<Camera>().orthographicSize = 18f;
            var input = camera.gameObject.AddComponent<Zaltanix.IdleMarket.Utils.CameraInputHandler>();
            input.BottomLeftPoint = Corner(root, "CameraBottomLeft", new Vector3(-30f, 0f, -30f));
            input.TopRightPoint = Corner(root, "CameraTopRight", new Vector3(30f, 0f, 30f));
        }

        private static Transform Corner(Transform root, string name, Vector3 position)
        {
            var corner = new GameObject(name);
            corner.transform.SetParent(root, false);
            corner.transform.position = position;
            return corner.transform;
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitControllers", typeof(zaltanix.game.TaskInitControllers)));
            // The static model is filled from the login reply's data bundle.
            tasks.Add(new TaskSpec("TaskLoadBundles", typeof(TaskLoadBundles), "TaskLoginOrRegister"));
        }

        public override void AddMarketEnterTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskEnableInactivityCheck", typeof(TaskEnableInactivityCheck)));
        }
    }
}
