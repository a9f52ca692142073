/*
 * Pooled-by-type controller for room buttons; it adds no members.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Controllers.Rooms
{
    public class RoomButtonController : PooledByTypeController
    {
    }
}
