/*
 * Binds the combat log pieces: one shared warehouse and one shared system, each under its
 * interfaces and its own type, plus factories for entries and refresh calls.
 */
using Zaltanix.Frameworks.CombatLog.Calls;
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Frameworks.CombatLog.Systems;
using Zaltanix.Frameworks.CombatLog.Warehouses;
using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Installers
{
    public class DiCombatLogInstaller: MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<CombatLogEntryWarehouse>().To<CombatLogEntryWarehouse>().AsSingle();
            // Each Create call on CombatLogEntryFactory yields a new CombatLogEntry behind
            // ICombatLogEntry.
            Container.BindFactory<ICombatLogEntry, CombatLogEntryFactory>().To<CombatLog.Model.CombatLogEntry>();
            Container.BindAllInterfacesAndSelf<CombatLogSystem>().To<CombatLogSystem>().AsSingle();
            Container.BindFactory<CallRefreshCombatLog, CallRefreshCombatLog.Factory>();
        }
    }
}
