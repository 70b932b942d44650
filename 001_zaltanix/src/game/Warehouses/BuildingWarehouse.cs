using zaltanix.buildings;
using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>
    /// The player's buildings, keyed by their dynamic id; they hold what they need, so they always resolve.
    /// </summary>
    public class BuildingWarehouse : DataWarehouse<Building>
    {
    }
}
