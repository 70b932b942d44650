using System.Collections.Generic;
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
    /// analytics and funnel installers with their settings assets, and the boot tasks.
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
            // Each start meets the ad network as a fresh device does: no video, no reward.
            IronSource.Reset();
            container.BindInstance(ScriptableObject.CreateInstance<IronSourceSettings>());
            // Each start meets a store that declines every purchase.
            UnityEngine.Purchasing.Store.Reset();
            container.BindInstance(ScriptableObject.CreateInstance<InAppSettings>());
        }

        public override void BindProject(DiContainer container, Transform project)
        {
            // In-game purchases are decided by the server.
            container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();
        }

        public override void AddProjectInstallers(ProjectContext context, Transform project)
        {
            // The development asset: analytics on in debug builds, test purchases not reported.
            var analyticsSettings = ScriptableObject.CreateInstance<AnalyticsSettings>();
            SetSerialized(analyticsSettings, "_analyticsInDevelopmentEnabled", true);
            var analytics = project.gameObject.AddComponent<DIAnalyticsControllerInstaller>();
            analytics.analyticsSettings = analyticsSettings;
            analytics.appsFlyerSettings = ScriptableObject.CreateInstance<Zaltanix.Analytics.Settings.AppsFlyerSettings>();
            context.Installers.Add(analytics);

            var funnel = ScriptableObject.CreateInstance<FunnelSystemInstaller>();
            SetSerialized(funnel, "_settings", new FunnelSettings { funnelNames = new string[0] });
            context.ScriptableObjectInstallers.Add(funnel);
        }

        public override void AddBootTasks(List<TaskSpec> tasks)
        {
            tasks.Add(new TaskSpec("TaskInitAnalytics", typeof(TaskInitAnalytics)));
            // The video ad system needs the server time, the restart manager and the game
            // configuration: it joins once the server and data parts bind them (after the project
            // installers ran, so their bindings are all known here).
            DiContainer container = Host.Container;
            if (container.HasBinding<zaltanix.coreserver.controllers.ServerTimeController>()
                && container.HasBinding<zaltanix.kernel.RestartManager>()
                && container.TryResolve<IGameStaticModel>() != null)
            {
                // The project object's video ad system with its one network, IronSource.
                var video = new GameObject("VideoAdSystem");
                Object.DontDestroyOnLoad(video);
                var videoAdSystem = video.AddComponent<VideoAdSystem>();
                videoAdSystem.adProviders = new VideoAdProvider[] { video.AddComponent<IronSourceVideoProvider>() };
                container.BindInstance(videoAdSystem);
                tasks.Add(new TaskSpec("TaskInitVideoAds", typeof(TaskInitVideoAds)));
                tasks.Add(new TaskSpec("TaskPreloadVideoAd", typeof(TaskPreloadVideoAd), "TaskInitVideoAds"));
            }

            // The device's store and the in-app flow need the restart manager and the in-apps of
            // the static model: they join once the server and data parts bind them.
            if (container.HasBinding<zaltanix.kernel.RestartManager>()
                && container.TryResolve<IGameStaticModel>() != null)
            {
                var inApps = new GameObject("InApps");
                Object.DontDestroyOnLoad(inApps);
                container.Bind<INativeInAppSystem>().FromInstance(inApps.AddComponent<NativeInAppSystemUnity>());
                InAppSystem inAppSystem = inApps.AddComponent<InAppSystem>();
                container.BindInstance(inAppSystem);
                container.Bind<IInAppSystem>().FromInstance(inAppSystem);
                // TaskInitNativeInApps (which also initializes the sales) joins with the sales system.
                if (container.HasBinding<ISalesSystem>())
                    tasks.Add(new TaskSpec("TaskInitNativeInApps", typeof(TaskInitNativeInApps)));
            }
        }
    }
}
