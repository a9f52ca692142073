/*
 * Pools BattleEntityInfoView instances for BattleEntityInfo models through the pooled controller
 * base and adds nothing of its own.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Views.Combat;

namespace Zaltanix.Zombies.Controllers.Battle
{
    public class BattleEntityInfoController
    : PooledController<BattleEntityInfo, BattleEntityInfoView>
    {
    }
}
