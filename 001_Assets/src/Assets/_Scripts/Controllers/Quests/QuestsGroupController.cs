/*
 * Controller pairing QuestGroup models with QuestGroupView through the MonoController base; it
 * adds no members.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Views.Quests;

namespace Zaltanix.Zombies.Controllers.Quests {
	public class QuestsGroupController : MonoController<QuestGroup, QuestGroupView> {
	}
}
