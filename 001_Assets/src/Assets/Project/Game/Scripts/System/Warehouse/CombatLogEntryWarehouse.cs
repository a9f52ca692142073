/*
 * Extends the framework combat log entry warehouse without changing its outcome. ResolveReferences
 * runs the base resolution and returns exactly its result, so entries resolve as the framework
 * decides.
 */
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Frameworks.CombatLog.Warehouses;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.CombatLog;
using zaltanix.corebase;
using Zenject;
using CombatLogEntry = Zaltanix.Zombies.Model.CombatLog.CombatLogEntry;

namespace Zaltanix.Zombies.Warehouses
{
	public class CombatLogEntryWarehouse : Zaltanix.Frameworks.CombatLog.Warehouses.CombatLogEntryWarehouse
	{
		protected override bool ResolveReferences(ICombatLogEntry model)
		{
			bool result = base.ResolveReferences( model );

			CombatLogEntry combatLogEntryModel = model as CombatLogEntry;

			return result;
		}
	}
}
