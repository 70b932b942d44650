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

            // In-game purchases are decided by the server.
            container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            var funnel = ScriptableObject.CreateInstance<FunnelSystemInstaller>();
            SetSerialized(funnel, "_settings", new FunnelSettings { funnelNames = new string[0] });
            context.ScriptableObjectInstallers.Add(funnel);
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitAnalytics", typeof(TaskInitAnalytics)));
        }
    }

    /// <summary>
    /// The purchases' boot tasks that read the game data: after every other part has added its
    /// boot tasks, so they can wait for the one that loads the data.
    /// </summary>
    public class PurchasesBootPart : HostPart
    {
        /// <summary>The boot task that loads the static game data (bundles).</summary>
        private const string LoadDataTask = "TaskLoadBundles";

        public override int Order { get { return 1000; } }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            DiContainer container = Host.Container;
            // The video ad system and the in-app flow read the configuration and the in-apps of
            // the static model, and use the server time and the restart manager: they join once
            // the data and server parts load and bind them.
            if (!tasks.Any(t => t.Name == LoadDataTask)
                || container.TryResolve<IGameStaticModel>() == null
                || !container.HasBinding<zaltanix.coreserver.controllers.ServerTimeController>()
                || !container.HasBinding<zaltanix.kernel.RestartManager>())
                return;
            string[] after = tasks.Where(t => t.Name == LoadDataTask || t.Name == "TaskLoginOrRegister").Select(t => t.Name).ToArray();

            // The project object's video ad system with its one network, IronSource.
            var video = new GameObject("VideoAdSystem");
            Object.DontDestroyOnLoad(video);
            var videoAdSystem = video.AddComponent<VideoAdSystem>();
            videoAdSystem.adProviders = new VideoAdProvider[] { video.AddComponent<IronSourceVideoProvider>() };
            container.BindInstance(videoAdSystem);
            tasks.Add(new TaskSpec("TaskInitVideoAds", typeof(TaskInitVideoAds), after));
            tasks.Add(new TaskSpec("TaskPreloadVideoAd", typeof(TaskPreloadVideoAd), "TaskInitVideoAds"));

            // The device's store and the in-app flow.
            var inApps = new GameObject("InApps");
            Object.DontDestroyOnLoad(inApps);
            container.Bind<INativeInAppSystem>().FromInstance(inApps.AddComponent<NativeInAppSystemUnity>());
            InAppSystem inAppSystem = inApps.AddComponent<InAppSystem>();
            container.BindInstance(inAppSystem);
            container.Bind<IInAppSystem>().FromInstance(inAppSystem);
            // TaskInitNativeInApps also initializes the sales: it joins with the sales system.
            if (container.HasBinding<ISalesSystem>())
                tasks.Add(new TaskSpec("TaskInitNativeInApps", typeof(TaskInitNativeInApps), after));
        }
    }
}
