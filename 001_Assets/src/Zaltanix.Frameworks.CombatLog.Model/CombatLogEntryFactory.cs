using Zenject;

namespace Zaltanix.Frameworks.CombatLog.Model
{
    public class CombatLogEntryFactory : Factory<ICombatLogEntry>
    {
    }
}
