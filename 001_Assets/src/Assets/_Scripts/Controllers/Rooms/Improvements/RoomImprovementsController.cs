/*
 * Per-type pooled controller for room improvement views, with pools keyed by improvement template
 * id; RoomImprovementsBuildController uses FindView to map grid models back to their views.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zenject;
using zaltanix.corebase.user;

namespace Zaltanix.Zombies.Controllers.Rooms.Improvements {
	public class RoomImprovementsController : PooledByTypeController {
		[Inject] private UserController _userController;
		/// <summary>
		/// Picks the pool by the improvement's template id, then matches by instance Id; returns
		/// null when no pool exists for that template.
		/// </summary>
		public RoomImprovementView FindView(RoomImprovement roomImprovement) {
			var pool = this.FindPool(roomImprovement.Template.id);
			if (pool != null) {
				return pool.Find<RoomImprovement, RoomImprovementView>(viewModel => {
					return viewModel.Id == roomImprovement.Id;
				});
			}
			return null;
		}
	}
}
