/*
 * Declares a faction controller that adds nothing to PooledByTypeController.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Views.Combat;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Factions
{
    public class FactionsController : PooledByTypeController
    {
    }
}
