/*
 * Registers the achievement system for the current build target with Zenject. InstallBindings
 * calls all four steps, but the Conditional attributes drop the Android calls unless UNITY_ANDROID
 * is defined and the iOS calls unless UNITY_IOS is defined. As a result, only the platform whose
 * symbol is defined gets bound.
 */
using Zenject;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Frameworks.Achievements.Model;
using System.Diagnostics;

namespace Zaltanix.Frameworks.Achievements.Installer
{
	public abstract class DiAchievementSystemInstaller : MonoInstaller
	{
        public override void InstallBindings()
        {
            this.InstallAndroidSystem();
            this.InstallAndroidContainer();
            this.InstalliOSystem();
            this.InstalliOSContainer();
        }

        [Conditional("UNITY_ANDROID")]
        protected abstract void InstallAndroidContainer();

        [Conditional("UNITY_IOS")]
        protected abstract void InstalliOSContainer();

        [Conditional("UNITY_ANDROID")]
        private void InstallAndroidSystem()
        {
            // AsSingle gives one shared instance for every interface and the concrete type, so
            // Zenject calls Initialize on the same object that other code queries.
            Container.BindAllInterfacesAndSelf<AndroidAchievementSystem>().To<AndroidAchievementSystem>().AsSingle();
        }

        [Conditional("UNITY_IOS")]
        private void InstalliOSystem()
        {
            Container.BindAllInterfacesAndSelf<iOSAchievementSystem>().To<iOSAchievementSystem>().AsSingle();
        }
    }
}
