using System.Collections.Generic;
using Zaltanix.Frameworks.CombatLog.Model;

namespace Zaltanix.Frameworks.CombatLog.Systems
{
    public interface ICombatLogSystem
    {
        IEnumerable<ICombatLogEntry> FindEntries(string context, EVictoryFilter victoryFilter, ETypeFilter typeFilter);
    }
}
