using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Funnel;
using zaltanix.corebase;
using zaltanix.inapp;
using zaltanix.video;

namespace Player
{
    /// <summary>
    /// Purchases, sales, video ads, cross-promotion, review, notifications and analytics: the
    /// settings assets, the analytics and funnel installers, the in-game purchases.
    /// </summary>
    public class PurchasesPart : HostPart
    {
        /// <summary>Sets a [SerializeField] the way an asset's serialized data would.</summary>
        internal static void SetSerialized(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        public override void CreateSettings(DiContainer container)
        {
            // Each start meets the ad network and the store as a fresh device does: no video, no
            // reward, every purchase declined.
            IronSource.Reset();
            UnityEngine.Purchasing.Store.Reset();
            container.BindInstance(ScriptableObject.CreateInstance<IronSourceSettings>());
            container.BindInstance(ScriptableObject.CreateInstance<InAppSettings>());
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            // The project's analytics installer, on the project object. It runs here, before the
            // other parts' bindings, because the static model (data part) injects the provider.
            var analyticsSettings = ScriptableObject.CreateInstance<AnalyticsSettings>();
            SetSerialized(analyticsSettings, "_analyticsInDevelopmentEnabled", true);
            var analytics = project.gameObject.AddComponent<DIAnalyticsControllerInstaller>();
            analytics.analyticsSettings = analyticsSettings;
            analytics.appsFlyerSettings = ScriptableObject.CreateInstance<Zaltanix.Analytics.Settings.AppsFlyerSettings>();
            container.Inject(analytics);
            analytics.InstallBindings();

            // The push token service listens to the logins on the project object.
            project.gameObject.AddComponent<zaltanix.game.remotepush.PushTokenRRequestService>();

            // In-game purchases are decided by the server.
            container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The sales and their warehouses, with the factories of the calls the sales system
            // makes (bound as the scenes' installers bind call factories).
            {
                context.Installers.Add(project.gameObject.AddComponent<Zaltanix.Game.Installers.DISalesInstaller>());
                context.Container.BindFactory<zaltanix.coreserver.calls.inapp.CallTestTid, zaltanix.coreserver.calls.inapp.CallTestTid.Factory>();
                context.Container.BindFactory<Zaltanix.Core.Game.Server.Calls.InApp.Sales.CallRefreshSales, Zaltanix.Core.Game.Server.Calls.InApp.Sales.CallRefreshSales.Factory>();
                context.Container.BindFactory<Zaltanix.Core.Game.Server.Calls.InApp.Sales.CallPurchaseSale, Zaltanix.Core.Game.Server.Calls.InApp.Sales.CallPurchaseSale.Factory>();
            }

            var funnel = ScriptableObject.CreateInstance<FunnelSystemInstaller>();
            SetSerialized(funnel, "_settings", new FunnelSettings { funnelNames = new string[0] });
            context.ScriptableObjectInstallers.Add(funnel);
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitAnalytics", typeof(TaskInitAnalytics)));
            tasks.Add(new TaskSpec("TaskTestIronsourceIntegration", typeof(Zaltanix.Game.Scripts.Task.TaskTestIronsourceIntegration)));
        }

        public override void BuildMarketScene(Transform root, DiContainer container)
        {
            // The purchase calls the in-app and in-game systems resolve from the scene's container,
            // one new call each time.
            container.Bind<zaltanix.coreserver.calls.inapp.CallInApp>().AsTransient();
            container.Bind<zaltanix.coreserver.calls.inapp.CallTestTid>().AsTransient();
            container.Bind<zaltanix.coreserver.calls.inapp.CallInGame>().AsTransient();
        }
    }

    /// <summary>
    /// The purchases' boot tasks that read the game data: after every other part has added its
    /// boot tasks, so they can wait for the one that loads the data.
    /// </summary>
    public class PurchasesBootPart : HostPart
    {
        /// <summary>The boot task that loads the static game data (the login's game data bundle).</summary>
        private const string LoadDataTask = "TaskLoginOrRegister";

        public override int Order { get { return 1000; } }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            DiContainer container = Host.Container;
            // The video ad system and the in-app flow use the server time, the restart manager and
            // the static model (its configuration and in-apps): their objects join once the server
            // and data parts bind those, and their boot tasks once a boot task loads the data.
            if (container.TryResolve<IGameStaticModel>() == null
                || !container.HasBinding<zaltanix.coreserver.controllers.ServerTimeController>()
                || !container.HasBinding<zaltanix.kernel.RestartManager>())
                return;
            bool dataLoaded = tasks.Any(t => t.Name == LoadDataTask);
            string[] after = { LoadDataTask };

            // The project object's video ad system with its one network, IronSource.
            var video = new GameObject("VideoAdSystem");
            Object.DontDestroyOnLoad(video);
            var videoAdSystem = video.AddComponent<VideoAdSystem>();
            videoAdSystem.adProviders = new VideoAdProvider[] { video.AddComponent<IronSourceVideoProvider>() };
            container.BindInstance(videoAdSystem);
            if (dataLoaded)
            {
                tasks.Add(new TaskSpec("TaskInitVideoAds", typeof(TaskInitVideoAds), after));
                // Waits until the network answers whether it has a video: not a boot task, so the
                // boot does not wait for it.
                tasks.Add(new TaskSpec("TaskPreloadVideoAd", typeof(TaskPreloadVideoAd), "TaskInitVideoAds") { IsBoot = false });
            }

            // The device's store and the in-app flow.
            var inApps = new GameObject("InApps");
            Object.DontDestroyOnLoad(inApps);
            container.Bind<INativeInAppSystem>().FromInstance(inApps.AddComponent<NativeInAppSystemUnity>());
            InAppSystem inAppSystem = inApps.AddComponent<InAppSystem>();
            container.BindInstance(inAppSystem);
            container.Bind<IInAppSystem>().FromInstance(inAppSystem);
            // TaskInitNativeInApps also initializes the sales: it joins with the sales system.
            if (dataLoaded && container.HasBinding<ISalesSystem>())
                tasks.Add(new TaskSpec("TaskInitNativeInApps", typeof(TaskInitNativeInApps), after));
        }
    }
}
