using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>
    /// The arenas of the static data; they are created without references, so they always resolve.
    /// </summary>
    public class ArenasWarehouse : DataWarehouse<Zaltanix.Core.Game.Arenas.Arena>
    {
    }
}
