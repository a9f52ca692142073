/*
 * Rebuilds the combat log warehouse from the local player's dynamic model. The warehouse is
 * cleared, an entry is created from the factory and bound with AssociateWith for each non-null
 * dynamic entry, and all entries are registered before a single resolve pass.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.CombatLog.Model;
using zaltanix.taskmanager;
using Zaltanix.Game;
using Zenject;

namespace Zaltanix.Zombies.Tasks {
    public class TaskInitializeCombatLogWarehouse : Task {
        #region Fields

        [Inject]
        private CombatLogEntryFactory _combatLogEntryFactory;

        [Inject]
        private IWarehouse<ICombatLogEntry> _combatLogEntryWarehouse;
        
        [Inject(Id = "localplayer")]
		private GameDynamicModel _gameDynamicModel;

        #endregion

        #region Task

        protected override void DoStart() {
            // Clearing first means entries from an earlier run do not remain next to the new set.
            _combatLogEntryWarehouse.Clear();
            foreach (string combatLogEntryId in _gameDynamicModel.CombatLogEntries) {
                Zaltanix.Zombies.Model.CombatLog.CombatLogEntryDynamicModel combatLogEntryDynamicModel = _gameDynamicModel.GetCombatLogEntry(combatLogEntryId);

                if (combatLogEntryDynamicModel == null) continue;
				
                ICombatLogEntry combatLogEntry = _combatLogEntryFactory.Create();
                combatLogEntry.AssociateWith(combatLogEntryDynamicModel);
                _combatLogEntryWarehouse.Register(combatLogEntryId, combatLogEntry);
            }
			
            // Resolution runs only once the full set is registered, and Complete follows
            // synchronously.
            _combatLogEntryWarehouse.ResolveAllReferences();
            Complete();
        }

        #endregion
    }
}
