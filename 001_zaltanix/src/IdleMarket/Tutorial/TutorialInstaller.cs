/*
 * Zenject installer asset that binds the serialized tutorial settings, TutorialSystem with its
 * interfaces, and TutorialEvents, each as a single instance.
 */
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Tutorial
{
    [CreateAssetMenu(menuName = "Installers/Tutorial Settings", fileName = "Tutorial Settings")]
    public class TutorialInstaller : ScriptableObjectInstaller<TutorialInstaller>
    {
        [UnityEngine.SerializeField]
        private TutorialSystem.Settings _settings;

        public override void InstallBindings()
        {
            Container.Bind<TutorialSystem.Settings>().FromInstance(_settings).AsSingle();

            Container.BindAllInterfacesAndSelf<TutorialSystem>().AsSingle();
            // NonLazy builds TutorialEvents when the container starts, so its constructor
            // subscribes to the bus even though nothing requests it.
            Container.Bind<TutorialEvents>().AsSingle().NonLazy();
        }
    }
}
