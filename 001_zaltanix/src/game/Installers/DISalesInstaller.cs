/*
 * Binds SalesSystem, SalesWarehouse and IncrementalSalesWarehouse once each under themselves and
 * all their interfaces. It also binds factories that create new Sale and IncrementalSale objects,
 * returned through the ISale and IIncrementalSale interfaces.
 */
using Zaltanix.Assets.Game.Scripts.Warehouses;
using zaltanix.inapp;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zenject;

namespace Zaltanix.Game.Installers
{
    public class DISalesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<SalesSystem>().To<SalesSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<SalesWarehouse>().To<SalesWarehouse>().AsSingle();
            Container.BindFactory<ISale, SaleFactory>().To<Sale>();

            Container.BindAllInterfacesAndSelf<IncrementalSalesWarehouse>().To<IncrementalSalesWarehouse>().AsSingle();
            Container.BindFactory<IIncrementalSale, IncrementalSaleFactory>().To<IncrementalSale>();
        }
    }
}
