using System.Collections.Generic;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    /// <summary>
    /// What holds the combat log the server sent (the dynamic model): its entries' ids and data.
    /// </summary>
    public interface ICombatLogContainer
    {
        IEnumerable<string> CombatLogEntries { get; }
        CombatLogEntryDynamicModel GetCombatLogEntry(string entryId);
    }
}
