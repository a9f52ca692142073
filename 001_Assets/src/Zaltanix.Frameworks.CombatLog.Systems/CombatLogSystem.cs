using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.CombatLog.Model;
using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Systems
{
    public class CombatLogSystem : ICombatLogSystem
    {
        [Inject] private IWarehouse<ICombatLogEntry> _entries;

        public IEnumerable<ICombatLogEntry> FindEntries(string context, EVictoryFilter victoryFilter, ETypeFilter typeFilter)
        {
            return _entries
                .Where(e => string.IsNullOrEmpty(context) || string.IsNullOrEmpty(e.Context) || e.Context == context)
                .Where(e => victoryFilter == EVictoryFilter.ALL || e.IsVictory == (victoryFilter == EVictoryFilter.VICTORY))
                .Where(e => typeFilter == ETypeFilter.ALL || e.IsDefense == (typeFilter == ETypeFilter.DEFENSE))
                .OrderByDescending(e => e.Time)
                .ToList();
        }
    }
}
