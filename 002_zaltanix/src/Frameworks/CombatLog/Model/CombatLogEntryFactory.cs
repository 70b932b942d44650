/*
 * Zenject factory for ICombatLogEntry; the installer binds it to CombatLogEntry.
 */
using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public class CombatLogEntryFactory: Factory<ICombatLogEntry>
    {
    }
}
