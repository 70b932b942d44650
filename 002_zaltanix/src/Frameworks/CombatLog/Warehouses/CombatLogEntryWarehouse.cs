/*
 * Registers combat log entries in a DataWarehouse whose reference check returns true for every
 * entry without inspecting it.
 */
using zaltanix.corebase;
using Zaltanix.Frameworks.CombatLog.Model;

namespace Zaltanix.Frameworks.CombatLog.Warehouses
{
    public class CombatLogEntryWarehouse: DataWarehouse<ICombatLogEntry>
    {
        protected override bool ResolveReferences(ICombatLogEntry model)
        {
            return true;
        }
    }
}
