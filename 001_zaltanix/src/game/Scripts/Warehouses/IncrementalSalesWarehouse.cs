using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using zaltanix.corebase;

namespace Zaltanix.Assets.Game.Scripts.Warehouses
{
    /// <summary>
    /// The player's incremental sales; they hold everything they need, so they always resolve.
    /// </summary>
    public class IncrementalSalesWarehouse : DataWarehouse<IIncrementalSale>
    {
    }
}
