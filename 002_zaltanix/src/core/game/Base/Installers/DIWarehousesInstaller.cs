using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    /// <summary>
    /// Each warehouse is bound as a single shared instance, so every consumer sees the same stored
    /// objects.
    /// </summary>
    public class DIWarehousesInstaller :  MonoInstaller
    {
        public override void InstallBindings()
        {
            // Bound to itself, so concrete types must be supplied elsewhere for these to resolve.
            Container.Bind<IWarehouse<Character>>().AsSingle();
            Container.Bind<IWarehouse<Building>>().AsSingle();
            Container.Bind<IWarehouse<Inventory>>().AsSingle();
            Container.Bind<IWarehouse<Item>>().AsSingle();
            Container.Bind<IWarehouse<Player>>().AsSingle();
            Container.Bind<IWarehouse<Progress>>().AsSingle();
        }
    }   
}
