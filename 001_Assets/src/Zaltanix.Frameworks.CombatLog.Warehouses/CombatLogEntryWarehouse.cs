using zaltanix.corebase;
using Zaltanix.Frameworks.CombatLog.Model;

namespace Zaltanix.Frameworks.CombatLog.Warehouses
{
    public class CombatLogEntryWarehouse : DataWarehouse<ICombatLogEntry>
    {
        protected override bool ResolveReferences(ICombatLogEntry model)
        {
            return model != null && !string.IsNullOrEmpty(model.Id);
        }
    }
}
