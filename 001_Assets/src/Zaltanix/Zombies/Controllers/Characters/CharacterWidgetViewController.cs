/*
 * Pools CharacterWidgetView instances for Character models through the pooled controller base and
 * adds nothing of its own.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Characters;

namespace Zaltanix.Zombies.Controllers.Characters
{
    public class CharacterWidgetViewController
        : PooledController<Character, CharacterWidgetView>
    {
    }
}
