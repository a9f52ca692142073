/*
 * Registers the combat log pieces: the entry warehouse and system as shared single instances, an
 * entry factory, and a factory for the refresh call.
 */
using Zaltanix.Frameworks.CombatLog.Calls;
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Frameworks.CombatLog.Systems;
using Zaltanix.Zombies.Model.CombatLog;
using Zaltanix.Zombies.Warehouses;
using Zenject;
using CombatLogEntry = Zaltanix.Zombies.Model.CombatLog.CombatLogEntry;

namespace Zaltanix.Zombies.Installers
{
    public class DiCombatLogInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<CombatLogEntryWarehouse>().To<CombatLogEntryWarehouse>().AsSingle();
            // The factory's contract is the framework interface, but the alias above makes it
            // build the game's own CombatLogEntry type.
            Container.BindFactory<ICombatLogEntry, CombatLogEntryFactory>().To<CombatLogEntry>();
            Container.BindAllInterfacesAndSelf<CombatLogSystem>().To<CombatLogSystem>().AsSingle();

            Container.BindFactory<CallRefreshCombatLog, CallRefreshCombatLog.Factory>();
        }
    }
}
