/*
 * Pairs Character models with CombatLogEntryCharacterView through PooledController and adds no
 * members of its own.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.CombatLog;

namespace Zaltanix.Zombies.Controllers.CombatLog
{
    public class CombatLogEntryCharacterController : PooledController<Character, CombatLogEntryCharacterView>
    {
    }
}
