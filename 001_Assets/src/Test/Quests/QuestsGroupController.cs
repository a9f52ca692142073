/*
 * Pooled controller that pairs QuestGroup models with QuestsGroupView views.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Tests.Quests
{
    public class QuestsGroupController : PooledController<QuestGroup, QuestsGroupView>
    {
    }
}
