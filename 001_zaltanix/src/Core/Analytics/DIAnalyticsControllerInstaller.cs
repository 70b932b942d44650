/*
 * Registers the analytics types in the Zenject container as singletons and chooses which
 * AnalyticsSettings asset gets bound.
 */
using Zaltanix.Analytics.Settings;
using Zaltanix.Core.Analytics.Events;
using UnityEngine;
using UnityEngine.Analytics;
using Zenject;
using GameEvent = Zaltanix.Core.Analytics.Events.GameEvent;

namespace Zaltanix.Core.Analytics
{
    public class DIAnalyticsControllerInstaller : MonoInstaller
    {
        public AnalyticsSettings analyticsSettings;
        public AppsFlyerSettings appsFlyerSettings;
        
        
        public override void InstallBindings()
        {
            Container.Bind<GameAnalyticsProvider>().AsSingle();
            Container.Bind<AppsFlyerSettings>().FromInstance(appsFlyerSettings).AsSingle();
            Container.Bind<EditorAnalyticsProvider>().AsSingle();
            // AnalyticsController is exposed under each interface it implements, all resolving to
            // one shared instance.
            Container.BindAllInterfaces<AnalyticsController>().To<AnalyticsController>().AsSingle();
            
            BindAnalyticsSettings();
        }

        private void BindAnalyticsSettings()
        {
            // In the editor or a debug build, a SettingsHack found in the scene that carries its
            // own settings overrides the inspector asset; otherwise, and always in release builds,
            // the inspector field is bound.
            if (Application.isEditor || Debug.isDebugBuild)
            {
                var settingsHack = FindObjectOfType<SettingsHack>();
                if (settingsHack != null && settingsHack.analyticsSettings != null)
                {
                    Container.Bind<AnalyticsSettings>().FromInstance(settingsHack.analyticsSettings).AsSingle();
                    return;
                }
            }
            Container.Bind<AnalyticsSettings>().FromInstance(analyticsSettings).AsSingle();
        }
    }
}
