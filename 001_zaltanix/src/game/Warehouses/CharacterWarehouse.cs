using zaltanix.core.model.character;
using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    /// <summary>
    /// The player's characters, keyed by their dynamic id; they hold what they need, so they always resolve.
    /// </summary>
    public class CharacterWarehouse : DataWarehouse<Character>
    {
    }
}
