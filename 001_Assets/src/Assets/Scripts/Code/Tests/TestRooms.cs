/*
 * Integration test that builds a small base camp in code and shows it together with its
 * pathfinding grid and an empty squad. Start calls DoTest, which resolves the base camp controller
 * from the scene container, finds a rooms container and sets the point graph. DoTest then creates
 * a 12 by 6 camp and a pathfinder grid of the same size. A coroutine waits for the grid, places
 * nine rooms made from five generated templates, refreshes the camp and reconfigures the grid for
 * the placed rooms. It then shows everything and passes, without checking what each BuildRoom call
 * returned.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Pathfinder;
using Zaltanix.Zombies.Model.Factories.Rooms;
using Zaltanix.Zombies.Controllers.Pathfinder;

using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Controllers.Entities;
using Zaltanix.Zombies.Model.Entities;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Behaviours;
using Zaltanix.Zombies.Scriptables;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Pathfinder;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Configuration;

namespace Zaltanix.Zombies.Test
{
	[IntegrationTest.DynamicTest("TestRooms")]
	public class TestRooms : MonoBehaviour
	{
		#region Injects
		
		[Inject]
		protected BaseCampController BaseCampController;

        [Inject]
		protected RoomController RoomsController;

        [Inject]
        protected PathfinderController PathfinderController;

        [Inject] 
        protected SquadController SquadController;
        
        [Inject] 
        private RoomModel.Factory _roomFactory;
        
        [Inject] 
        private RoomModel.CopyFactory _roomCopyFactory;
		#endregion
		
		public Transform RoomsContainer;

		#region events
		
		private void Start()
		{
			DoTest();
		}

		#endregion

		/// <summary>
		/// The id encodes the arguments: id "stairs", type "stairs", width 1, height 2 gives
		/// "stairs_test_room_stairs_1_2". Width and height go only into the id here, and every
		/// template gets the same five improvement ids.
		/// </summary>
		private RoomStaticModel CreateRoomTemplate(string id, string type, int width, int height)
		{
			var roomTemplate = new RoomStaticModel()
			{
				id = id + "_test_room_" + type + "_" + width + "_" + height,
				improvements = new string[] {"improv_01", "improv_02", "improv_03", "improv_04", "improv_05"}
			};

			return roomTemplate;
		}
		
		/// <summary>
		/// The position stays at 0,0 because the real grid cell is passed separately to the
		/// controller in BuildRoom.
		/// </summary>
		private RoomDynamicModel CreateRoomDynamicModel(string id)
		{
			var roomDynamicModel = new RoomDynamicModel()
			{
				id = id + "_dm_test_room",
				x = 0,
				y = 0
			};

			return roomDynamicModel;
		}
		
		/// <summary>
		/// Builds a room model from the template and a dynamic model named after the cell (x 3, y 4
		/// gives "Room_3_4_dm_test_room"). It places the room only if the controller reports the
		/// cell can take it, and returns whether it was placed.
		/// </summary>
		private bool BuildRoom(BaseCamp BaseCamp, RoomStaticModel roomTemplate, int x, int y)
		{
			var roomDynamicModel = CreateRoomDynamicModel("Room_" + x.ToString() + "_" + y.ToString());
			RoomModel roomModel = null;
			roomModel = _roomFactory.Create(roomTemplate, roomDynamicModel);
			if(!BaseCampController.CanBeBuilt(BaseCamp, roomModel, x, y))
			{
				return false;
			}
			BaseCampController.PlaceRoom(BaseCamp, roomModel, x, y, true);
			return true;
		}

		
		#region methods

		public void DoTest()
		{
			var context = FindObjectOfType<SceneContext>();
			var container = context.Container;
			// This replaces the injected controller with the one resolved directly from the scene
			// container.
			BaseCampController = container.Resolve<BaseCampController>();

			// If nothing was assigned in the inspector, this falls back to a scene object named
			// "Rooms"; when no such object exists, RoomsContainer stays null.
			if (this.RoomsContainer == null)
			{
				var rooms = GameObject.Find("Rooms");
				if (rooms != null)
				{
					this.RoomsContainer = rooms.transform;
				}
			}

			// If no point graph can be set, the method returns before the coroutine starts, and
			// neither Pass nor Fail is called.
			if (!PathfinderController.SetCurrentPointGraph())
			{
				return;
			}
			
			// The rooms built later sit in rows 3 to 5 of this 12 by 6 grid, starting at the
			// ground_level row.
			var BaseCampTemplate = new BaseCampStaticModel()
			{
				id = "test_basecamp_template",
				width = 12,
				height = 6,
				ground_level = 3
			};
            var BaseCampData = new BaseCampDynamicModel()
            {
                id = "test_basecamp_data",
                templateId = "test_basecamp_template"
            };

            var BaseCamp = new BaseCamp(BaseCampTemplate, BaseCampData );

            var gridWidth = BaseCampTemplate.width;
			var gridHeight = BaseCampTemplate.height;
	
			// The grid takes the camp's dimensions, 12 by 6.
			var pathfinder = new PathfinderData("test_path", gridWidth, gridHeight);

			PathfinderController.SetInitialGrid(pathfinder, RoomsController.SectorDimensions);

			// Room creation runs as a coroutine so it can wait across frames for the grid that
			// SetInitialGrid starts.
			StartCoroutine(CreateRooms(BaseCamp, pathfinder));
		}
		
		private IEnumerator CreateRooms(BaseCamp baseCamp, PathfinderData pathfinder)
		{
			// Polls once per frame until the controller reports the grid as created; there is no
			// limit on how long it waits.
			while(!PathfinderController.IsGridCreated)
			{
				yield return null;
			}
			
			var RoomJunkyardTemplate = CreateRoomTemplate("junkyard", "junkyard", 2, 1);
			var RoomStairsTemplate = CreateRoomTemplate("stairs", "stairs", 1, 2);
			var RoomWarehouseTemplate = CreateRoomTemplate("warehouse", "warehouse", 2, 1);
			var RoomFakeWarehouseTemplate = CreateRoomTemplate("fakeWarehouse", "fakeWarehouse", 2, 1);
			var RoomOrchardTemplate = CreateRoomTemplate("orchard", "orchard", 2, 1);
			
			// Templates are reused because each BuildRoom call creates a new room model: the
			// warehouse template yields three rooms, and the stairs and fake warehouse templates
			// two each.
			BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);
			BuildRoom(baseCamp, RoomStairsTemplate, 2, 3);
			BuildRoom(baseCamp, RoomWarehouseTemplate, 3, 3);
			BuildRoom(baseCamp, RoomWarehouseTemplate, 5, 3);
			BuildRoom(baseCamp, RoomOrchardTemplate, 7, 3);
			BuildRoom(baseCamp, RoomFakeWarehouseTemplate, 3, 4);
			BuildRoom(baseCamp, RoomStairsTemplate, 5, 4);
			BuildRoom(baseCamp, RoomWarehouseTemplate, 6, 4);
			BuildRoom(baseCamp, RoomFakeWarehouseTemplate, 3, 5);
			
			
			
			var geekCharStatic = new CharacterStaticModel
			{
                type = "Rocker"
            };
			var climberCharStatic = new CharacterStaticModel
			{
                type = "Climber"
            };

            var hunterCharStatic = new CharacterStaticModel
			{
                type = "Hunter"
            };

            var ninjaCharStatic = new CharacterStaticModel
			{
                type = "Ninja"
            };

            var tankCharStatic = new CharacterStaticModel
			{
                type = "Tank"
            };
		
			// Base props are refreshed and the grid is reconfigured after all placements and
			// before either is shown.
			BaseCampController.RefreshBaseProps(baseCamp);
			PathfinderController.ConfigureGridAfterRoomsSetting(pathfinder, baseCamp);
			BaseCampController.Show(baseCamp);
			PathfinderController.Show(pathfinder);
			// Shows a squad built from an empty dynamic model under the controller's own view
			// parent.
			SquadController.Show(new Squad(new SquadDynamicModel()), SquadController.ViewParent);
			IntegrationTest.Pass();
			yield break;
		}
		
		#endregion
	}
}
