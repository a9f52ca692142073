/*
 * Tests the base camp's room placement rules and gives the test UI a way to place rooms on a
 * displayed camp. Start resolves the controllers, builds and shows one camp, creates five room
 * templates and then runs every placement case in DoTest. Each case builds its own fresh camp, 12
 * by 6 with ground level 3, so no case sees rooms from another case or from the displayed camp.
 * Every placement goes through BuildRoom, which asks CanBeBuilt before PlaceRoom. The UI enters
 * through BuildRoomFromUI and works on the BaseCamp field, which InitializeBaseCamp can replace.
 */
using Zaltanix.Frameworks.Utils;
using Zaltanix.Frameworks.Utils.Extensions;
using Zaltanix.Zombies.Commands.BaseCamps;
using Zaltanix.Zombies.Commands.Rooms;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Managers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using System;
using System.Linq;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.Zombies.Test
{
    [IntegrationTest.DynamicTest("TestBuild")]
    public class TestBuild: MonoBehaviour
    {
		[Inject]
		private BaseCampController BaseCampController;

		[Inject]
		private RoomController RoomController;

        [Inject]
		private SectorController SectorController;

        /// <summary>
        /// Filled only by injection; this is how BuildRoom turns a template and a dynamic model
        /// into a room.
        /// </summary>
        [Inject]
        private RoomModel.Factory _roomFactory;

        [Inject]
        private RoomModel.CopyFactory _roomCopyFactory;

        /// <summary>
        /// This is the camp the UI builds on and shows. Start sets it and InitializeBaseCamp may
        /// replace it, so whichever of the two runs last decides which camp is used.
        /// </summary>
        [HideInInspector]
        public BaseCamp BaseCamp;

        private RoomStaticModel RoomJunkyardTemplate;
        private RoomStaticModel RoomStairsTemplate;
        private RoomStaticModel RoomWarehouseTemplate;
        private RoomStaticModel RoomFakeWarehouseTemplate;
        private RoomStaticModel RoomOrchardTemplate;



        void Start()
        {

            // Needs a SceneContext in the scene. The two controllers are taken from its container
            // and overwrite whatever injection had set.
            SceneContext scene = FindObjectOfType<SceneContext>();
            var Container = scene.Container;

            BaseCampController = Container.Resolve<BaseCampController>();
            RoomController = Container.Resolve<RoomController>();

            // The displayed camp is never passed to any test case, so it stays empty until the UI
            // adds rooms.
            BaseCamp = CreateBaseCamp();
            ShowBaseCamp();

            // All cases use these shared templates, so they must exist before DoTest runs.
            RoomJunkyardTemplate = RoomController.CreateRoomTemplate("junkyard", "junkyard", 2, 1);
            RoomStairsTemplate = RoomController.CreateRoomTemplate("stairs", "stairs", 1, 2);
            RoomWarehouseTemplate = RoomController.CreateRoomTemplate("warehouse", "warehouse", 2, 1);
            RoomFakeWarehouseTemplate = RoomController.CreateRoomTemplate("fakeWarehouse", "fakeWarehouse", 2, 1);
            RoomOrchardTemplate = RoomController.CreateRoomTemplate("orchard", "orchard", 1, 1);
            DoTest();
        }

        public void InitializeBaseCamp(BaseCamp baseCamp)
        {
            this.BaseCamp = baseCamp;
        }
        private void DoTest()
        {
            TestBuildRoomInsideGrid();

            TestBuildRoomOutsideGrid();

            TestBuildFloatingRoom();

            TestBuildStairs();

            TestBuildRoomInsideAnotherRoom();

            TestBuildStairsNextToRoom();

            TestBuildUndergroundStairs();

            TestBuildUpperRoomWithoutConnection();

            TestBuildUpperRoomWithConnection();

            TestBuildRoomWithFloatingSector();

            TestBuildUndergroundRoomWithoutConnection();

            TestBuildUndergroundRoomWithConnection();

            TestBuildOrchardBelowRoom();

            TestBuildOrchardUnderground();

            // Called once all fourteen cases have run. Each case reports only through
            // IntegrationTest.Fail.
            IntegrationTest.Pass();
        }

        private void TestBuildRoomInsideGrid()
        {
            var baseCamp = CreateBaseCamp();

            // Row 3 equals the camp's ground level, so a junkyard at column 0 is expected to be
            // accepted.
            if (!BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3)) IntegrationTest.Fail("TestBuildRoomInsideGrid Failed");
        }

        private void TestBuildRoomOutsideGrid()
        {
            var baseCamp = CreateBaseCamp();

            // Starting at column Width, which is 12, is expected to be refused.
            if (BuildRoom(baseCamp, RoomJunkyardTemplate, baseCamp.Width, 3)) IntegrationTest.Fail("TestBuildRoomOutsideGrid Failed");
        }

        private void TestBuildFloatingRoom()
        {
            var baseCamp = CreateBaseCamp();

            // Row 4 is one above ground level with nothing beneath it, so the placement is
            // expected to be refused.
            if (BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 4)) IntegrationTest.Fail("TestBuildRoomFloatingRoom Failed");
        }

        private void TestBuildStairs()
        {
            var baseCamp = CreateBaseCamp();

            // A staircase alone on ground level is expected to be refused, while the later cases
            // accept it when it sits beside a room.
            if (BuildRoom(baseCamp, RoomStairsTemplate, 0, 3)) IntegrationTest.Fail("TestBuildStairs Failed");
        }

        private void TestBuildRoomInsideAnotherRoom()
        {
            var baseCamp = CreateBaseCamp();

            // Setup placement, and its result is ignored, as in the other cases. A refused setup
            // call therefore does not fail the test.
            BuildRoom(baseCamp, RoomJunkyardTemplate, 3, 3);

            // With a junkyard at column 3, starts at columns 3, 2 and 4 are all expected to be
            // refused, so the junkyard is treated as covering columns 3 and 4.
            if (BuildRoom(baseCamp, RoomJunkyardTemplate, 3, 3)) IntegrationTest.Fail("TestBuildRoomInsideAnotherRoom Failed");

            if (BuildRoom(baseCamp, RoomJunkyardTemplate, 2, 3)) IntegrationTest.Fail("TestBuildRoomInsideAnotherRoom Failed");

            if (BuildRoom(baseCamp, RoomJunkyardTemplate, 4, 3)) IntegrationTest.Fail("TestBuildRoomInsideAnotherRoom Failed");
        }

        private void TestBuildStairsNextToRoom()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);

            // By the same two-column reading, the junkyard at column 0 ends at column 1, so column
            // 2 is the first free cell beside it.
            if (!BuildRoom(baseCamp, RoomStairsTemplate, 2, 3)) IntegrationTest.Fail("TestBuildStairsNextToRoom Failed");
            
        }

        private void TestBuildUndergroundStairs()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);

            // Row 2 is one below ground level, and stairs there beside the junkyard are expected
            // to be accepted.
            if (!BuildRoom(baseCamp, RoomStairsTemplate, 2, 2)) IntegrationTest.Fail("TestBuildUndergroundStairs Failed");
        }

        private void TestBuildUpperRoomWithoutConnection()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);
            BuildRoom(baseCamp, RoomStairsTemplate, 2, 3);

            // The layout matches the next case and only the template placed at 0,4 differs. The
            // orchard is expected to be refused and the junkyard accepted.
            if (BuildRoom(baseCamp, RoomOrchardTemplate, 0, 4)) IntegrationTest.Fail("TestBuildUpperRoomWithoutConnections Failed");
        }

        private void TestBuildUpperRoomWithConnection()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);
            BuildRoom(baseCamp, RoomStairsTemplate, 2, 3);

            if (!BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 4)) IntegrationTest.Fail("TestBuildUpperRoomWithConnections Failed");
        }

        private void TestBuildRoomWithFloatingSector()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);
            BuildRoom(baseCamp, RoomStairsTemplate, 2, 3);
            BuildRoom(baseCamp, RoomJunkyardTemplate, 3, 3);
            BuildRoom(baseCamp, RoomOrchardTemplate, 3, 4);

            // After an orchard at 3,4 above the second junkyard, a warehouse at 4,4 is expected to
            // be refused.
            if (BuildRoom(baseCamp, RoomWarehouseTemplate, 4, 4)) IntegrationTest.Fail("TestBuildRoomWithFloatingSector Failed");
        }

        private void TestBuildUndergroundRoomWithoutConnection()
        {
            var baseCamp = CreateBaseCamp();

            if (BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 2)) IntegrationTest.Fail("TestBuildUndergroundRoomWithoutConnection Failed");
        }
        private void TestBuildUndergroundRoomWithConnection()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);
            BuildRoom(baseCamp, RoomStairsTemplate, 2, 2);

            // The stairs at 2,2 reach below ground, and a junkyard beside them at 3,2 is expected
            // to be accepted.
            if (!BuildRoom(baseCamp, RoomJunkyardTemplate, 3, 2)) IntegrationTest.Fail("TestBuildUndergroundWithConnection Failed");
        }

        private void TestBuildOrchardBelowRoom()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomOrchardTemplate, 0, 3);
            BuildRoom(baseCamp, RoomStairsTemplate, 1, 3);
            // An orchard directly above another orchard is expected to be refused.
            if (BuildRoom(baseCamp, RoomOrchardTemplate, 0, 4)) IntegrationTest.Fail("TestBuildOrchardBelowRoom Failed");
        }

        private void TestBuildOrchardUnderground()
        {
            var baseCamp = CreateBaseCamp();

            BuildRoom(baseCamp, RoomJunkyardTemplate, 0, 3);
            BuildRoom(baseCamp, RoomStairsTemplate, 2, 2);

            // This is the same underground access as the accepted junkyard case, but an orchard at
            // 1,2 is expected to be refused.
            if (BuildRoom(baseCamp, RoomOrchardTemplate, 1, 2)) IntegrationTest.Fail("TestBuildOrchardUnderground Failed");
        }





        private BaseCamp CreateBaseCamp()
        {
            // The row numbers used in every case depend on these dimensions: 12 columns, 6 rows
            // and ground level 3.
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


        private bool BuildRoom(BaseCamp BaseCamp, RoomStaticModel roomTemplate, int x, int y)
        {
            // The id is built from the target cell, for example Room_0_3. A room is created even
            // when the placement is then refused.
            var dynamicRoomModel = RoomController.CreateRoomDynamicModel($"Room_{x}_{y}", 0, 0);
            var room = _roomFactory.Create(roomTemplate, dynamicRoomModel);

            // If the check refuses, PlaceRoom is never called. Otherwise the result is PlaceRoom's
            // own return value.
            if (!BaseCampController.CanBeBuilt(BaseCamp, room, x, y)) return false;
            return BaseCampController.PlaceRoom(BaseCamp, room, x, y, true);
        }
        //called from TestBuildUIController

        public void BuildRoomFromUI(string type, int x, int y)
        {
            // An unknown type string matches no case and builds nothing, but the camp is still
            // shown again. The placement result is not reported to the caller.
            switch (type)
            {
                case "stairs":
                    BuildRoom(BaseCamp, RoomStairsTemplate, x, y);
                    break;
                case "junkyard":
                    BuildRoom(BaseCamp, RoomJunkyardTemplate, x, y);
                    break;
                case "warehouse":
                    BuildRoom(BaseCamp, RoomWarehouseTemplate, x, y);
                    break;
                case "fakeWarehouse":
                    BuildRoom(BaseCamp, RoomFakeWarehouseTemplate, x, y);
                    break;
                case "orchard":
                    BuildRoom(BaseCamp, RoomOrchardTemplate, x, y);
                    break;
            }
            ShowBaseCamp();
        }

        public void DemolishRoom(int roomIndex)
        {

        }
        public void ShowBaseCamp()
        {
            BaseCampController.Show(BaseCamp);
        }
    }
}
