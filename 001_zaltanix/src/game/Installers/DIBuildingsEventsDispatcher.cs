/*
 * Binds one BuildingsEventsDispatcher, also exposed as IInitializable and ITickable. AsSingle
 * shares a single instance across these bindings, so the same object is initialized and ticked.
 */
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.buildings;
using Zenject;

namespace Zaltanix.Game.Installers
{
    public class DIBuildingsEventsDispatcher : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<BuildingsEventsDispatcher>().AsSingle();
            Container.Bind<IInitializable>().To<BuildingsEventsDispatcher>().AsSingle();
            Container.Bind<ITickable>().To<BuildingsEventsDispatcher>().AsSingle();
        }
    }
}
