/*
 * Pooled controller for room connection views. It hands each view it provides references to four
 * connection controllers, which Zenject injects into its public fields.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Views.Rooms.Connections;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Rooms.Connections {
	public class ConnectionController : PooledController<Connection, ConnectionView> {
		[Inject]
		[HideInInspector]
		public OpenConnectionController OpenConnectionController;
	    [Inject]
	    [HideInInspector]
	    public DoorConnectionController DoorConnectionController;
	    [Inject]
	    [HideInInspector]
	    public WallConnectionController WallConnectionController;
	    [Inject]
	    [HideInInspector]
	    public StairsConnectionController StairsConnectionController;

		/// <summary>
		/// Runs the base pooling first, then sets the four controllers on the view, so every view
		/// returned here carries them.
		/// </summary>
		protected override ConnectionView ProvideView() {
			var view = base.ProvideView();
			view.OpenConnectionController = this.OpenConnectionController;
			view.DoorConnectionController = this.DoorConnectionController;
		    view.WallConnectionController = this.WallConnectionController;
		    view.StairsConnectionController = this.StairsConnectionController;
            return view;
		}
	}
}
