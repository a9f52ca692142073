using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Views.Arenas;

namespace Zaltanix.Zombies.Controllers.Arena
{
    public class ArenaRewardsController : PooledController<ArenaReward, ArenaRewardView>
    {
    }
}
