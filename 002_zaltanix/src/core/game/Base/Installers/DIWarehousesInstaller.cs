/*
 * Binds six warehouse interfaces, keyed by the model type they hold (characters, buildings,
 * inventories, items, players and progress), to their concrete warehouse classes. AsSingle gives
 * every request for one interface in this container the same instance, so all consumers share that
 * warehouse's state.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game.Warehouses;
using Zenject;

namespace Zaltanix.Core.Game.Base.Installers
{
    public class DIWarehousesInstaller :  MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IWarehouse<Character>>().To<CharacterWarehouse>().AsSingle();
            Container.Bind<IWarehouse<Building>>().To<BuildingWarehouse>().AsSingle();
            Container.Bind<IWarehouse<Inventory>>().To<InventoryWarehouse>().AsSingle();
            Container.Bind<IWarehouse<Item>>().To<ItemWarehouse>().AsSingle();
            Container.Bind<IWarehouse<Player>>().To<PlayerWarehouse>().AsSingle();
            Container.Bind<IWarehouse<Progress>>().To<ProgressWarehouse>().AsSingle();
        }
    }   
}
