using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>
    /// The player's inventories; each is given the filled item warehouse when built, so they always resolve.
    /// </summary>
    public class InventoryWarehouse : DataWarehouse<Inventory>
    {
    }
}
