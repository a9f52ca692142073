/*
 * Builds a base camp for the horde event. A rectangle of invisible rooms around a serialized
 * center point is created or reused, added to a new base camp with id horde_event, and handed to
 * the base camp and pathfinder controllers. The bounds of the room grid come from _centerPoint and
 * _dimensions, and the loops step by the invisible building's width and height. Rooms are kept in
 * the room warehouse under position-based ids, so running the task again reuses them instead of
 * creating new ones.
 */
using Zaltanix.Core.Game.Base.Model.Map;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskShowHordeEventBasecamp : zaltanix.taskmanager.Task
    {
        [SerializeField]
        private Vector2 _centerPoint;

        [SerializeField]
        private Vector2 _dimensions;

        [Inject]
        private GameStaticModel _gameStaticModel;
        
        [Inject]
        private BaseCampController _baseCampController;

        [Inject]
        private PathfinderController _pathfinderController;

        [Inject]
        private RoomSystem _roomSystem;

        [Inject]
        private BaseCamp.Factory _baseCampFactory;

        [Inject]
        private RoomModel.Factory _roomFactory;

        [Inject]
        private IWarehouse<zaltanix.buildings.Building> _buildingWarehouse;

        [Inject]
        private IWarehouse<RoomModel> _roomWarehouse;

        protected override void DoStart()
        {
            zaltanix.buildings.BuildingStaticModel buildingStaticModel = _gameStaticModel.GetBuilding("invisible");
            BaseCampStaticModel baseCampStaticModel = _gameStaticModel.GetBaseCamp("default_base_camp");

            var baseCampDynamicModel = new BaseCampDynamicModel
            {
                id = "horde_event",
                templateId = "default_base_camp"
            };

            BaseCamp baseCamp = _baseCampFactory.Create(baseCampStaticModel, baseCampDynamicModel);

            int minX, maxX, minY, maxY;

            minX = 0; maxX = 0; minY = 0; maxY = 0;

            // Even and odd sizes round differently so that, for an integer center, the span holds
            // the requested number of cells. For example, center x 5 with width 4 gives minX
            // ceil(5-1)=4 and maxX floor(5+2)=7, so columns run 4..7. Width 3 gives ceil(3.5)=4
            // and floor(6.5)=6, so columns run 4..6.
            bool isEvenWidth = (int) _dimensions.x % 2 == 0;
            if (isEvenWidth)
            {
                minX = Mathf.CeilToInt(_centerPoint.x - (_dimensions.x / 2f - 1f));
                maxX = Mathf.FloorToInt(_centerPoint.x + (_dimensions.x / 2f));
            }
            else
            {
                minX = Mathf.CeilToInt(_centerPoint.x - (_dimensions.x / 2f));
                maxX = Mathf.FloorToInt(_centerPoint.x + (_dimensions.x / 2f));
            }

            bool isEvenHeight = (int) _dimensions.y % 2 == 0;
            if (isEvenHeight)
            {
                minY = Mathf.CeilToInt(_centerPoint.y - (_dimensions.y / 2f - 1f));
                maxY = Mathf.FloorToInt(_centerPoint.y + (_dimensions.y / 2f));
            }
            else
            {
                minY = Mathf.CeilToInt(_centerPoint.y - (_dimensions.y / 2f));
                maxY = Mathf.FloorToInt(_centerPoint.y + (_dimensions.y / 2f));
            }

            int heightOffset = buildingStaticModel.height;
            int widthOffset = buildingStaticModel.width;

            // The step is the building's footprint, so a 2x2 building over columns 4..7 places
            // rooms at x 4 and 6. The footprint must be at least 1 for the loops to advance.
            for (int y = minY; y <= maxY; y += heightOffset)
            {
                for (int x = minX; x <= maxX; x += widthOffset)
                {
                    InvisibleRoomModel roomModel = CreateRoom(x, y);

                    // CreateRoom returns null when the invisible room or building template is
                    // missing, and that cell is left empty.
                    if (roomModel == null)
                    {
                        continue;
                    }

                    baseCamp.AddRoom(roomModel, x, y);
                }
            }
            // These controller steps run after every room is added, and the pathfinder grid is
            // configured last, once the rooms are set on the camp.
            _baseCampController.InitializeUnderground(baseCamp);
            _baseCampController.Show(baseCamp);
            _baseCampController.RefreshExteriorWalls(baseCamp);
            _baseCampController.CheckLayoutConnectivity(baseCamp);
            _pathfinderController.ConfigureGridAfterRoomsSetting(_pathfinderController.View.Model, baseCamp);
            
            Complete();
        }

        private InvisibleRoomModel CreateRoom(int x, int y)
        {
            // Ids encode the cell, for example horde_event_4_6, so a lookup finds a room made by
            // an earlier run.
            string room_id = "horde_event_" + x + "_" + y;
            var model = _roomWarehouse.Find(room_id) as InvisibleRoomModel;
            if (model != null)
                return model;

            RoomStaticModel roomStaticModel = _gameStaticModel.GetRoom("invisible");
            zaltanix.buildings.BuildingStaticModel buildingStaticModel = _gameStaticModel.GetBuilding("invisible");

            if (roomStaticModel == null)
                return null;
            if (buildingStaticModel == null)
                return null;

            zaltanix.buildings.BuildingDynamicModel buildingDynamicModel = new zaltanix.buildings.BuildingDynamicModel
            {
                id = room_id,
                level = 0,
                templateId = roomStaticModel.building_static_id
            };

            // The building is registered first, so the room's building_id names an entry already
            // in the building warehouse.
            var building = new zaltanix.buildings.Building(buildingStaticModel, buildingDynamicModel);
            _buildingWarehouse.RegisterAndResolve(room_id, building);

            RoomDynamicModel roomDynamicModel = new RoomDynamicModel
            {
                id = room_id,
                level = 0,
                templateId = roomStaticModel.id,
                building_id = building.Id,
                b_is_placed = 1
            };

            // If the factory does not produce an InvisibleRoomModel, the cast gives null and the
            // caller receives null.
            model = _roomFactory.Create(roomStaticModel, roomDynamicModel) as InvisibleRoomModel;
            _roomWarehouse.RegisterAndResolve(room_id, model);

            return model;
        }
    }
}
