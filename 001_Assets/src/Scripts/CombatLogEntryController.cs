/*
 * Pairs CombatLogEntry models with CombatLogEntryView through PooledController and adds no
 * members.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.CombatLog;
using Zaltanix.Zombies.Views.CombatLog;

namespace Zaltanix.Zombies.Controllers.CombatLog
{
    public class CombatLogEntryController : PooledController<CombatLogEntry, CombatLogEntryView>
    {
}
}
