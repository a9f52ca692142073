/*
 * Pooled controller pairing ImprovementEditor models with ImprovementEditorView instances; it adds
 * no members to its base.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Improvements;

namespace Zaltanix.Zombies.Controllers.Rooms.Improvements {
	public class ImprovementEditorController : PooledController<ImprovementEditor, ImprovementEditorView> {
	}
}
