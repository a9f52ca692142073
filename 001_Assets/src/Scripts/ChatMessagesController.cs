/*
 * Adds no members; all behavior comes from the inherited PooledByTypeController.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Controllers.Chat
{
    public class ChatMessagesController : PooledByTypeController
    {
    }
}
