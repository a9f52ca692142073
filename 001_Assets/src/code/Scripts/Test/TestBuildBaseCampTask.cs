/*
 * Builds the same 12 by 6 test camp with ground level 3, shows it through BaseCampController and
 * hands it to a TestBuild component. DoStart does all of this in one pass. After
 * InitializeBaseCamp, that TestBuild's UI placements land on this camp rather than on the one it
 * made in Start.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.Zombies.Test
{
	public class TestBuildBaseCampTask : zaltanix.taskmanager.Task
    {
		[Inject, HideInInspector]
		public BaseCampController BaseCampController;

		[Inject, HideInInspector]
		public RoomController RoomController;

		[Inject, HideInInspector]
		public SectorController SectorController;

		/// <summary>
		/// Public field that must reference a TestBuild before DoStart runs, because DoStart calls
		/// into it.
		/// </summary>
		public TestBuild TestBuild;
		public BaseCamp BaseCamp;

		private RoomStaticModel RoomJunkyardTemplate;
		private RoomStaticModel RoomStairsTemplate;
		private RoomStaticModel RoomWarehouseTemplate;
		private RoomStaticModel RoomFakeWarehouseTemplate;
		private RoomStaticModel RoomOrchardTemplate;

		protected override void DoStart()
		{
			SceneContext scene = FindObjectOfType<SceneContext>();
			var Container = scene.Container;
			// The camp is created and shown before the hand-off, so it is already visible when
			// TestBuild receives it.
			BaseCamp = CreateBaseCamp();
			ShowBaseCamp();

			this.TestBuild.InitializeBaseCamp(BaseCamp);
		}
		private BaseCamp CreateBaseCamp()
		{
			var BaseCampStaticModel = new BaseCampStaticModel()
			{
				id = "test_basecamp_template",
				width = 12,
				height = 6,
				ground_level = 3
			};
			var BaseCampDynamicModel = new BaseCampDynamicModel()
			{
				id = "test_basecamp_data",
				templateId = "test_basecamp_template"
			};

			return new BaseCamp(BaseCampStaticModel, BaseCampDynamicModel);
		}
		public void ShowBaseCamp()
		{
			BaseCampController.Show(BaseCamp);
		}
	}
}
