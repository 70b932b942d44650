using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>
    /// The players of the game data, keyed by their id; they hold what they need, so they always resolve.
    /// </summary>
    public class PlayerWarehouse : DataWarehouse<Player>
    {
    }
}
