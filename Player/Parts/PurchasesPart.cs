using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Zenject;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Funnel;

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
        }
    }
}
