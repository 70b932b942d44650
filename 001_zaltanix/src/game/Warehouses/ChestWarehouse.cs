using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>
    /// The player's and the free chests, keyed by their dynamic id; they hold what they need, so they always resolve.
    /// </summary>
    public class ChestWarehouse : DataWarehouse<ChestModel>
    {
    }
}
