/*
 * Decides where rooms may go on a base camp grid, places and removes them, and keeps per-cell
 * reachability flags up to date. Every CanBeBuilt overload ends in the BuildingStaticModel
 * version. That version, CheckRoomFoundations, FitsIn and CanBeReached write the reason for a
 * failure into PreviousLayoutCheckError, which callers read after getting false. PlaceRoom clears
 * exterior walls from the footprint, adds the room, refreshes its view, hides underground tiles
 * under it and reruns CheckLayoutConnectivity. That pass flood-fills reachability outward from the
 * middle of the ground row. The door and wall systems are created lazily on their first refresh.
 * The controller also resolves hovered cells, maps limbo ids to rooms, searches for free
 * positions, updates the pathfinder grid and picks a camera zoom.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using Decorators = zaltanix.buildings;

namespace Zaltanix.Zombies.Controllers.BaseCamps
{
    /// <summary>
    /// MonoController pairs a BaseCamp model with a BaseCampView. Where no camp is passed in,
    /// View.Model is the camp these methods work on.
    /// </summary>
    public class BaseCampController : MonoController<BaseCamp, BaseCampView>
    {
        /// <summary>
        /// Reasons written to PreviousLayoutCheckError by the layout checks. None is written only
        /// by CanBeBuiltUnderground and CanBeReached when they succeed.
        /// </summary>
        public enum ELayoutError
        {
            None,
            CantBuildUnderground,
            NoFundations,
            CantBeReached,
            PositionAlreadyOccupied,
            OutOfGrid
        }

        #region Properties

        /// <summary>
        /// These dependencies are filled in by Zenject injection and are unset until it runs.
        /// </summary>
        [Inject] private SectorController _sectorController;

        [Inject] private RoomController _roomsController;

        [Inject] private PathfinderController _pathfinderController;

        [Inject] private IWarehouse<RoomModel> _roomsWarehouse;

        [Inject] private RoomSystem _roomSystem;

        [Inject] private IMessageBus _messageBus;

        [Inject] private GameStaticModel _staticModel;

        [Inject] private UndergroundFloorController _undergroundFloorController;
        
        private Action<IMessageBusEvent> _onRoomCreated;
        
        /// <summary>
        /// Created on the first RefreshExteriorWalls call. IsExteriorWall dereferences it, so walls
        /// must have been refreshed at least once before that is called.
        /// </summary>
        private ExteriorWallsSystem _wallsSystem;

        /// <summary>
        /// Created on the first RefreshDoorsInRooms call. Until then, Show skips the door refresh.
        /// </summary>
        public BaseDoorsSystem BaseDoorsSystem { get; private set; }

        /// <summary>
        /// Holds the last reason a check failed. Some success paths reset it to None and others
        /// leave it as it was, so it is only meaningful right after a false result.
        /// </summary>
        public ELayoutError PreviousLayoutCheckError { get; private set; }
        
        /// <summary>
        /// When null, this restriction is off and every sector passes unless areAllRoomsInvalid is
        /// set.
        /// </summary>
        public RoomModel validRoom; // only sectors of this room are valid
        public bool areAllRoomsInvalid; // no sectors are valid

        [Inject] private FactionsSystem _factionsSystem;

        #endregion

        [Tooltip("X axis offset for Building Grid's most left object")]
        public float BuildingGridObjectsOffset = -2.0f;
        
        public override BaseCampView Show(BaseCamp model)
        {
            // The base Show runs first so the view exists before the doors are refreshed against
            // the model.
            var view = base.Show(model);

            if (BaseDoorsSystem != null)
            {
                BaseDoorsSystem.RefreshDoors(model);
            }

            return view;
        }

        #region Layout Management

        /// <summary>
        /// Returns true if a grid sector in the base could be used by a room
        /// </summary>
        public bool IsValidSector(Vector2 sector)
        {
            // areAllRoomsInvalid overrides everything else. With validRoom set to room R, a sector
            // that belongs to a different room, or to no room, returns false.
            return !areAllRoomsInvalid
                && (validRoom == null 
                || (View.Model.GetRoom(sector) == validRoom));
        }
        
        /// <summary>
        /// Checks if a base object can be built at the specified grid position 
        /// </summary>
        public bool CanBeBuilt(BaseCamp baseCamp, RoomModel room, Vector2 position)
        {
            // The float-to-int casts truncate toward zero, so (2.9, 3.7) becomes (2, 3) and -0.5
            // becomes 0.
            return CanBeBuilt(baseCamp, room, (int) position.x, (int) position.y);
        }

        public bool CanBeBuilt(BaseCamp baseCamp, RoomModel room, int x, int y)
        {
            return CanBeBuilt(baseCamp, room.Template, x, y);
        }
        
        public bool CanBeBuilt(BaseCamp baseCamp, RoomStaticModel template, Vector2 position)
        {
            return CanBeBuilt(baseCamp, template, (int) position.x, (int) position.y);
        }
        
        public bool CanBeBuilt(BaseCamp baseCamp, RoomStaticModel template, int x, int y)
        {
            // The room template is turned into its building static model, whose id, width and
            // height drive the checks below.
            var building = _roomSystem.GetBuildingStaticModelByRoomTemplate(template);
            return CanBeBuilt(baseCamp, building, x, y);
        }
        
        /// <summary>
        /// Checks if a base object can be built at the specified grid position
        /// </summary>
        public bool CanBeBuilt(BaseCamp baseCamp, Decorators.BuildingStaticModel template, int x, int y)
        {
            // Rows below GroundLevel follow their own reachability rules. Row numbers grow upward,
            // because foundations are looked up at y - 1.
            if (y < baseCamp.GroundLevel)
            {
                return CanBeBuiltUnderground(baseCamp, template, x, y);
            }

            // If the object fits inside the room layout
            for (var tmpX = x; tmpX < x + template.width; ++tmpX)
            {
                // Visits every cell of the footprint. For example, a building 2 wide and 1 high at
                // (5, 3) checks (5, 3) and (6, 3). The first failing cell decides the error.
                for (var tmpY = y; tmpY < y + template.height; ++tmpY)
                {
                    // Checks whether the sector is already occupied
                    if (!IsSectorAvailable(baseCamp, tmpX, tmpY))
                    {
                        PreviousLayoutCheckError = ELayoutError.PositionAlreadyOccupied;
                        return false;
                    }

                    // For stairs, only the bottom row y of each column must already be reachable,
                    // so the upper cells of the staircase may lie in rows the fill has not
                    // reached. Exterior walls skip the reachability test entirely. IsReachable
                    // reads the flags left by the last CheckLayoutConnectivity run.
                    if (template.id == "stairs")
                    {
                        if (!baseCamp.IsReachable(tmpX, y))
                        {
                            PreviousLayoutCheckError = ELayoutError.CantBeReached;
                            return false;
                        }
                    }
                    else if (template.id != "exterior_wall" && !baseCamp.IsReachable(tmpX, tmpY))
                    {
                        PreviousLayoutCheckError = ELayoutError.CantBeReached;
                        return false;
                    }
                }
            }

            return true;
        }

        private bool CanBeBuiltUnderground(BaseCamp baseCamp, Decorators.BuildingStaticModel template, int x, int y)
        {
            // Rows at or above ground are rejected here without touching PreviousLayoutCheckError.
            if (y >= baseCamp.GroundLevel)
            {
                return false;
            }
            
            // Orchards are refused underground before any cell is inspected.
            if (template.id == "orchard")
            {
                PreviousLayoutCheckError = ELayoutError.CantBuildUnderground;
                return false;
            }
            
            // If the object fits inside the room layout
            for (var tmpX = x; tmpX < x + template.width; ++tmpX)
            {
                for (var tmpY = y; tmpY < y + template.height; ++tmpY)
                {
                    // Checks whether the sector is already occupied
                    if (!IsSectorAvailable(baseCamp, tmpX, tmpY))
                    {
                        PreviousLayoutCheckError = ELayoutError.PositionAlreadyOccupied;
                        return false;
                    }

                    // Exterior walls can never go underground. This returns false without updating
                    // PreviousLayoutCheckError.
                    if (template.id == "exterior_wall")
                    {
                        return false;
                    }
                    else if (template.id == "stairs")
                    {
                        // An underground staircase needs a reachable cell in the row above its
                        // base row (y + 1), directly over the column or one column to either side.
                        if (y < baseCamp.GroundLevel && 
                            !baseCamp.IsReachable(tmpX, y + 1) && 
                            !baseCamp.IsReachable(tmpX + 1, y + 1) && 
                            !baseCamp.IsReachable(tmpX - 1, y + 1))
                        {
                            PreviousLayoutCheckError = ELayoutError.CantBeReached;
                            return false;
                        }    
                    }
                    else if (x - 1 < 0 || !baseCamp.IsReachable(x - 1, tmpY))
                    {
                        if (x + template.width >= baseCamp.Width || !baseCamp.IsReachable(x + template.width, tmpY))
                        {
                            PreviousLayoutCheckError = ELayoutError.CantBeReached;
                            return false;
                        }
                    }
                }
            }
            
            // Only this underground path resets the error on success.
            PreviousLayoutCheckError = ELayoutError.None;
            return true;
        }

        public bool HasConnections(BaseCamp baseCamp, Decorators.BuildingStaticModel template, int x, int y)
        {
            // Non-stair buildings on the ground row count as connected without looking at their
            // neighbours.
            if (y == baseCamp.GroundLevel && template.name != "stairs")
            {
                return true;
            }
            
            // This is the sector in the last column of the footprint, so its X + 1 is the first
            // column past the building. For example, x = 3 with width 2 gives column 4, and the
            // check looks at column 5.
            var rightmostSector = baseCamp.GetSector(x + template.width - 1, y);
            var isStairs = template.name == "stairs";

            var hasConnections = false;
            // Coordinates are validated before asking about occupancy, so a neighbour off the grid
            // counts as no connection.
            if (IsSectorGridCoordinatesValid(baseCamp, x - 1, y) && !IsSectorAvailable(baseCamp, x - 1, y))
            {
                hasConnections = true;
            }
            if (IsSectorGridCoordinatesValid(baseCamp, rightmostSector.X + 1, rightmostSector.Y) && !IsSectorAvailable(baseCamp, rightmostSector.X + 1, rightmostSector.Y))
            {
                hasConnections = true;
            }

            // Stairs with no neighbour on their own row may still connect through an occupied cell
            // beside them one row up.
            if (!hasConnections && isStairs)
            {
                if (IsSectorGridCoordinatesValid(baseCamp, x - 1, y + 1) && !IsSectorAvailable(baseCamp, x - 1, y + 1))
                {
                    hasConnections = true;
                }
                if (IsSectorGridCoordinatesValid(baseCamp, rightmostSector.X + 1, y + 1) && !IsSectorAvailable(baseCamp, rightmostSector.X + 1, y + 1))
                {
                    hasConnections = true;
                }
            }

            return hasConnections;
        }

        public bool IsValidLayout(BaseCamp baseCamp)
        {
            // Walks every room in the camp, skipping exterior walls. It fails on the first room
            // that is unplaced, that is an orchard below ground, or that lacks foundations.
            foreach (var room in baseCamp)
            {
                if (room is ExteriorWall)
                {
                    continue;
                }
                
                if (!room.IsPlaced)
                {
                    return false;
                }
                
                if (room is Orchard && room.Y < baseCamp.GroundLevel)
                {
                    return false;
                }

                var hasFoundation = CheckRoomFoundations(baseCamp, room.Building.Template, room.X, room.Y);
                if (!hasFoundation)
                {
                    return false;
                }
            }

            // This also rewrites the reachability flags for the whole camp, so calling
            // IsValidLayout changes what IsReachable reports afterwards.
            var layoutConnectivityOk = CheckLayoutConnectivity(baseCamp);

            return layoutConnectivityOk;
        }

        public void UpdateBaseCamp(BaseCamp baseCamp)
        {
            _roomSystem.UpdateLayout(baseCamp);
        }
        
        /// <summary>
        /// Checks if an object can be built at the specified position (there is a foundation under it)
        /// </summary>
        public bool CheckRoomFoundations(BaseCamp baseCamp, Decorators.BuildingStaticModel template, Vector2 gridPosition)
        {
            return CheckRoomFoundations(baseCamp, template, (int) gridPosition.x, (int) gridPosition.y);
        }
        
        /// <summary>
        /// Checks if an object can be built at the specified position (there is a foundation under it)
        /// </summary>
        public bool CheckRoomFoundations(BaseCamp baseCamp, Decorators.BuildingStaticModel template, int x, int y)
        {
            // Rooms under ground level don't have foundations
            if (y < baseCamp.GroundLevel)
            {
                // Orchards are the only building refused underground by this check.
                if (template.id == "orchard")
                {
                    PreviousLayoutCheckError = ELayoutError.CantBuildUnderground;
                    return false;
                }

                return true;
            }

            // Rooms at ground level don't have foundations
            if (y == baseCamp.GroundLevel)
            {
                // The ground row rests on the ground, so it needs nothing beneath it.
                return true;
            }

            // Above ground, only the row directly under the bottom edge matters, whatever the
            // height. For example, width 3 at (4, 6) needs non-orchard rooms at (4, 5), (5, 5) and
            // (6, 5). An empty cell or an orchard there fails.
            for (var tmpX = x; tmpX < x + template.width; ++tmpX)
            {
                var roomUnderneath = baseCamp.GetRoom(tmpX, y - 1);
                if (roomUnderneath == null || roomUnderneath is Orchard)
                {
                    PreviousLayoutCheckError = ELayoutError.NoFundations;
                    return false;
                }    
            }

            return true;
        }

        public bool CanBeReached(BaseCamp baseCamp, RoomModel room)
        {
            // Every cell of the room's rectangle must carry a reachable flag from the last
            // connectivity pass.
            for (var x = room.X; x < room.X + room.Width; ++x)
            {
                for (var y = room.Y; y < room.Y + room.Height; ++y)
                {
                    var isReachable = baseCamp.IsReachable(x, y);
                    if (!isReachable)
                    {
                        PreviousLayoutCheckError = ELayoutError.CantBeReached;
                        return false;
                    }
                }
            }

            PreviousLayoutCheckError = ELayoutError.None;
            return true;
        }

        /// <summary>
        /// Checks if an object fits in a certain grid position (if placing it will not exceed grid bounds).
        /// </summary>
        public bool FitsIn(BaseCamp baseCamp, RoomModel room, Vector2 gridPosition)
        {
            return FitsIn(baseCamp, room, (int) gridPosition.x, (int) gridPosition.y);
        }
        
        /// <summary>
        /// Checks if an object fits in a certain grid position (if placing it will not exceed grid bounds).
        /// </summary>
        public bool FitsIn(BaseCamp baseCamp, RoomModel room, int x, int y)
        {
            // Each cell must lie inside the grid and be either empty or held by this same room.
            // That lets a room be re-fitted over its own current cells. Success leaves
            // PreviousLayoutCheckError unchanged.
            for (var tmpX = x; tmpX < x + room.Width; ++tmpX)
            {
                for (var tmpY = y; tmpY < y + room.Height; ++tmpY)
                {
                    if (!IsSectorGridCoordinatesValid(baseCamp, tmpX, tmpY))
                    {
                        PreviousLayoutCheckError = ELayoutError.OutOfGrid;
                        return false;
                    }

                    var object2D = GetRoom(baseCamp, tmpX, tmpY);
                    if (object2D != null && object2D != room)
                    {
                        PreviousLayoutCheckError = ELayoutError.PositionAlreadyOccupied;
                        return false;
                    }
                }
            }

            return true;
        }

        public RoomModel GetRoom(BaseCamp baseCamp, Vector2 gridPosition)
        {
            return GetRoom(baseCamp, (int) gridPosition.x, (int) gridPosition.y);
        }

        public RoomModel GetRoom(BaseCamp baseCamp, int x, int y)
        {
            // Off-grid coordinates give null instead of reaching the indexer.
            if (!IsSectorGridCoordinatesValid(baseCamp, x, y))
            {
                return null;
            }
            
            return baseCamp[x, y];
        }

        public bool CheckLayoutConnectivity(BaseCamp baseCamp)
        {
            // The recursive fill stops at any cell already flagged, so the flags have to start
            // from a reset state. The fill then starts at Mathf.RoundToInt(Width / 2f) on the
            // ground row. Width 10 starts at 5. Width 9 gives 4.5, which RoundToInt rounds to the
            // even 4.
            baseCamp.ResetRechabilityState();

            // Calculates the reachable rooms
            CheckLayoutConnectivity(baseCamp, Mathf.RoundToInt(baseCamp.Width / 2f), 
                baseCamp.GroundLevel);

            // Checks if all rooms are reachable
            // Exterior walls are never reachable
            for (var y = 0; y < baseCamp.Height; ++y)
            {
                // Every non-wall room cell the fill did not flag fails the whole layout. Empty
                // cells may stay unflagged without causing a failure.
                for (var x = 0; x < baseCamp.Width; ++x)
                {
                    var room = baseCamp.GetRoom(x, y);

                    if (room != null
                        && !(room is ExteriorWall)
                        && !baseCamp.IsReachable(x, y))
                    {
                        PreviousLayoutCheckError = ELayoutError.CantBeReached;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Recursively checks if a room can be reached from a starting position.
        /// </summary>
        public void CheckLayoutConnectivity(BaseCamp baseCamp, int x, int y)
        {
            // If room is out of grid, return
            if (x < 0 || x >= baseCamp.Width)
            {
                return;
            }

            if (y < 0 || y >= baseCamp.Height)
            {
                return;
            }

            // If room was already checked, return
            if (baseCamp.IsReachable(x, y))
            {
                return;
            }

            // Marks the position as checked
            baseCamp.SetAsReachable(x, y, true);

            // On surface level, checks both neighbours
            if (y == baseCamp.GroundLevel)
            {
                // Each cell is flagged before its neighbours are visited, so it is expanded at
                // most once and the recursion ends. On the ground row the fill spreads left and
                // right with no room test, so every ground-row cell gets flagged. Other rows are
                // entered only through the staircase step below.
                CheckLayoutConnectivity(baseCamp, x - 1, y);
                CheckLayoutConnectivity(baseCamp, x + 1, y);
            }
            // Above surface
            else if (y > baseCamp.GroundLevel)
            {
                // Above ground, the checks read the cells one row down (y - 1), diagonally left
                // and right. For example, moving from (5, 7) to (4, 7) requires a non-orchard room
                // at (4, 6).
                var northwestRoom = baseCamp.GetRoom(x - 1, y - 1);
                var northeastRoom = baseCamp.GetRoom(x + 1, y - 1);

                // Orchards don't provide connectivity above
                if (northwestRoom != null && 
                    !(northwestRoom is Orchard))
                {
                    CheckLayoutConnectivity(baseCamp, x - 1, y);
                }
                if (northeastRoom != null && 
                    !(northeastRoom is Orchard))
                {
                    CheckLayoutConnectivity(baseCamp, x + 1, y);
                }
            }
            // Below surface
            else if (y < baseCamp.GroundLevel)
            {
                // Underground, the fill only steps sideways into neighbours that hold a room.
                var westRoom = baseCamp.GetRoom(x - 1, y);
                var eastRoom = baseCamp.GetRoom(x + 1, y);

                if (westRoom != null)
                {
                    CheckLayoutConnectivity(baseCamp, x - 1, y);
                }
                if (eastRoom != null)
                {
                    CheckLayoutConnectivity(baseCamp, x + 1, y);
                }
            }

            // Recursion on staircases
            var currentRoom = baseCamp.GetRoom(x, y);
            // Vertical movement happens only through stairs. If the cell at y + 1 belongs to the
            // same staircase (same Id), the fill moves there. Otherwise it tries y - 1. Only one
            // direction is taken per cell.
            if (currentRoom is Stairs)
            {
                var lowerStairs = baseCamp.GetRoom(x, y + 1) as Stairs;
                var upperStairs = baseCamp.GetRoom(x, y - 1) as Stairs;

                if (lowerStairs != null && lowerStairs.Id == currentRoom.Id)
                {
                    CheckLayoutConnectivity(baseCamp, x, y + 1);
                }
                else if (upperStairs != null && upperStairs.Id == currentRoom.Id)
                {
                    CheckLayoutConnectivity(baseCamp, x, y - 1);
                }
            }
        }

        public RoomModel CreateRoomPlaceholder(BaseCamp baseCamp, RoomStaticModel template, Vector2 gridPosition)
        {
            return CreateRoomPlaceholder(baseCamp, template, (int) gridPosition.x, (int) gridPosition.y);
        }

        public RoomModel CreateRoomPlaceholder(BaseCamp baseCamp, RoomStaticModel template, int x, int y)
        {
            // When the placement check fails this returns null, and the reason is in
            // PreviousLayoutCheckError.
            if (!CanBeBuilt(baseCamp, template, x, y))
            {
                return null;
            }

            // The placeholder is marked placed and goes through the normal PlaceRoom path, view
            // refresh included. PlaceRoom's result is ignored, so the room is returned even when
            // the connectivity pass fails.
            var room = _roomSystem.CreateRoomPlaceholder(template, x, y);
            room.IsPlaced = true;
            PlaceRoom(baseCamp, room, x, y, true);
            return room;
        }

        public void RemoveRoomPlaceholder(BaseCamp baseCamp, RoomModel room)
        {
            // A null room is ignored. Otherwise its view is freed and the placeholder is removed
            // from the camp by Id.
            if (room != null)
            {
                _roomsController.FreeView(room);
                baseCamp.RemovePlaceholder(room.Id);
            }
        }
        
        public void CreateRoom(BaseCamp baseCamp, RoomStaticModel roomTemplate, Vector2 gridPosition)
        {
            CreateRoom(baseCamp, roomTemplate, (int) gridPosition.x, (int) gridPosition.y);
        }
        
        public void CreateRoom(BaseCamp baseCamp, RoomStaticModel roomTemplate, Vector2 gridPosition, RoomImprovement improvement)
        {
            CreateRoom(baseCamp, roomTemplate, (int) gridPosition.x, (int) gridPosition.y, improvement);
        }

        public void CreateRoom(BaseCamp baseCamp, RoomStaticModel roomTemplate, int x, int y)
        {
            // No placement check is made here, and PlaceRoom's result is discarded.
            var room = _roomSystem.Create(x, y, roomTemplate.id);
            PlaceRoom(baseCamp, room, x, y, true);
        }
        
        public void CreateRoom(BaseCamp baseCamp, RoomStaticModel roomTemplate, int x, int y, RoomImprovement improvement)
        {
            // If the room system returns null, the failure is logged and nothing is placed.
            var room = _roomSystem.Create(x, y, roomTemplate.id, improvement);

            if (room == null)
            {
                // improvement not valid!
                Debug.LogError("FAILED TO CREATE ROOM " + roomTemplate + " at " + x + "," + y + " with improvement " + improvement);
                return;
            }
            PlaceRoom(baseCamp, room, x, y, true);
        }

        private bool AddRoom(BaseCamp baseCamp, RoomModel room)
        {
            // replace: false is passed on to the camp's AddRoom, so it is not asked to overwrite
            // occupied cells.
            return baseCamp.AddRoom(room, room.X, room.Y, 
                replace: false);
        }

        private bool AddRoom(BaseCamp baseCamp, RoomModel room, int x, int y)
        {
            return baseCamp.AddRoom(room, x, y, 
                replace: false);
        }

        /// <summary>
        /// Places a room in the specified grid position.
        /// </summary>
        public bool PlaceRoom(BaseCamp baseCamp, RoomModel room, Vector2 gridPosition, bool updateView = true)
        {
            return PlaceRoom(baseCamp, room, (int) gridPosition.x, (int) gridPosition.y, updateView);
        }

        /// <inheritdoc cref="PlaceRoom(BaseCamp, RoomModel, Vector2, bool)"/>
        public bool PlaceRoom(BaseCamp baseCamp, RoomModel room, int x, int y, bool updateView = true)
        {
            // Remove exterior walls that should be replaced by the newly produced room
            for (var tmpX = x; tmpX < x + room.Width; ++tmpX)
            {
                // Exterior walls inside the new footprint are removed first, with their views
                // freed, because AddRoom is called with replace: false. Each wall removal also
                // reruns the connectivity pass.
                for (var tmpY = y; tmpY < y + room.Height; ++tmpY)
                {
                    var exteriorWall = baseCamp.GetRoom(tmpX, tmpY) as ExteriorWall;
                    if (exteriorWall != null)
                    {
                        RemoveRoom(baseCamp, exteriorWall, true);
                    }
                }
            }
            
            // Create the room
            if (AddRoom(baseCamp, room, x, y))
            {
                // Default sectors are set up only after the camp has accepted the room.
                room.SetupDefaultSectors();
                
                // Update model and view
                if (updateView)
                {
                    View.RefreshRoom(room, false);
                }
                
                // Underground floor tiles under the room are hidden. Cells holding a room are
                // always switched off anyway.
                HideUndergroundTile(baseCamp, room.X, room.Y, room.Width, room.Height);
                
                // Update reachability status
                return CheckLayoutConnectivity(baseCamp);
            }
            return false;
        }

        public bool RemoveRoom(BaseCamp baseCamp, RoomModel room, bool freeView = true)
        {
            // Connectivity is recomputed and the view optionally freed only when the camp actually
            // removed the room. The return value reports that removal, not the connectivity
            // result.
            if (baseCamp.RemoveRoom(room))
            {
                CheckLayoutConnectivity(baseCamp);
                if (freeView)
                {
                    _roomsController.FreeView(room);   
                }
                
                return true;
            }
            return false;
        }

        public bool RemoveRoom(BaseCamp baseCamp, int x, int y, bool freeView = true)
        {
            // The room is looked up through the camp indexer, with no bounds check at this level.
            return RemoveRoom(baseCamp, baseCamp[x, y], freeView);
        }

        public void RemoveAllRooms(BaseCamp baseCamp)
        {
            // Scans every cell. A room spanning several cells is first met at its lowest x, then
            // lowest y. Each removal reruns the connectivity pass.
            for (var x = 0; x < baseCamp.Width; ++x)
            {
                for (var y = 0; y < baseCamp.Height; ++y)
                {
                    var room = baseCamp.GetRoom(x, y);
                    if (room == null) continue;
                    
                    RemoveRoom(baseCamp, room, true);
                }
            }
        }

        #endregion

        public bool IsSectorGridCoordinatesValid(BaseCamp baseCamp, Vector2 coordinates)
        {
            return IsSectorGridCoordinatesValid(baseCamp, (int) coordinates.x, (int) coordinates.y);
        }

        public bool IsSectorGridCoordinatesValid(BaseCamp baseCamp, int x, int y)
        {
            // Valid cells run from 0 to Width - 1 and from 0 to Height - 1. A null camp is never
            // valid.
            if (baseCamp == null)
                return false;
            if (x < 0)
                return false;
            if (y < 0)
                return false;
            if (x >= baseCamp.Width)
                return false;
            if (y >= baseCamp.Height)
                return false;

            return true;
        }

        public Sector GetSector(BaseCamp baseCamp, int x, int y)
        {
            // Off-grid coordinates give null instead of asking the camp.
            if (!IsSectorGridCoordinatesValid(baseCamp, x, y))
            {
                return null;
            }

            return baseCamp.GetSector(x, y);
        }

        public RoomModel GetMainRoom(BaseCamp baseCamp)
        {
            foreach (var room in baseCamp)
            {
                // The first room whose template id is "headquarters" is treated as the main room.
                // If there is none, the result is null.
                if (room.Template.id == "headquarters")
                {
                    return room;
                }
            }

            return null;
        }
        
        public int GetMainRoomLevel(BaseCamp baseCamp)
        {
            var mainRoom = GetMainRoom(baseCamp);
            if (mainRoom == null)
            {
                // -1 means the camp has no main room.
                return -1;
            }

            return mainRoom.Level;
        }
        
        public Character GetBaseCampLeader(BaseCamp baseCamp)
        {
            var mainRoom = GetMainRoom(baseCamp);
            if (mainRoom == null)
            {
                return null;
            }

            // The leader is the fighter at index 0 of the main room.
            return mainRoom.GetFighter(0);
        }

        public bool IsSectorAvailable(BaseCamp baseCamp, int x, int y)
        {
            // This does no bounds check itself and asks the camp directly.
            return baseCamp.IsAvailableToBuild(x, y);
        }

        public bool IsSectorUsed(BaseCamp baseCamp, int x, int y)
        {
            // Off-grid cells are reported as not used, instead of being passed on to the camp.
            if (!IsSectorGridCoordinatesValid(baseCamp, x, y))
            {
                return false;
            }

            return !baseCamp.IsAvailableToBuild(x, y);
        }

        public bool IsExteriorWall(BaseCamp baseCamp, int x, int y)
        {
            return _wallsSystem.HasWall(baseCamp, x, y);
        }

        public void FreeSector(BaseCamp baseCamp, int baseX, int baseY)
        {
            // This only removes the room from the model. Unlike RemoveRoom, it does not run the
            // connectivity pass or free the view.
            baseCamp.RemoveRoom(baseX, baseY);
        }

        public void RefreshBaseProps(BaseCamp baseCamp)
        {
            // Doors are refreshed before exterior walls.
            RefreshDoorsInRooms(baseCamp);
            RefreshExteriorWalls(baseCamp);
        }

        public void RefreshDoorsInRooms(BaseCamp baseCamp)
        {
            if (BaseDoorsSystem == null)
            {
                // Initialize runs only on this first call, with the camp passed at that time.
                // Later calls reuse the same system.
                BaseDoorsSystem = Utils.Injection.InjectionSystem.Zenject.Instantiate<BaseDoorsSystem>();
                BaseDoorsSystem.Initialize(baseCamp);
            }
            
            BaseDoorsSystem.RefreshDoors(baseCamp);
        }
        
        public void RefreshExteriorWalls(BaseCamp baseCamp)
        {
            if (_wallsSystem == null)
            {
                _wallsSystem = Utils.Injection.InjectionSystem.Zenject.Instantiate<ExteriorWallsSystem>();
                // The wall grid size is fixed from the first camp's Width and Height. The
                // remaining arguments are passed as they are.
                _wallsSystem.Initialize(baseCamp.Width, baseCamp.Height, 1, 1, 1, 0);
            }

            _wallsSystem.RefreshSurroundingWalls(baseCamp);
        }

        #region Mouse Methods

        public void ToggleMouseToGridLogic(bool toggle)
        {
            // Switching this component off stops the hover cell tracking that the input lookups
            // below depend on.
            View.mouseToGrid.enabled = toggle;
        }

        private bool CheckSectorInputPosition(out Vector2 lastPosition)
        {
            // If cursor is out of grid
            lastPosition = View.mouseToGrid.HoveredCell;
            // A negative coordinate means the cursor is outside the grid. The out value is set
            // even when the method returns false.
            if (lastPosition.x < 0 || lastPosition.y < 0)
            {
                return false;
            }

            var x = (int) lastPosition.x;
            if (View.Model.Width <= x)
            {
                return false;
            }

            var y = (int) lastPosition.y;
            if (View.Model.Height <= y)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Find the view for the last hovered room
        /// </summary>
        public RoomView GetLastRoomFromInputPlane()
        {
            if (CheckSectorInputPosition(out var lastPosition))
            {
                // The hovered cell is resolved to its room model, then to that room's view.
                var room = View.Model.GetRoom(lastPosition);
                if (room != null)
                {
                    return _roomsController.FindView(room);
                }
            }
            return null;
        }

        /// <summary>
        /// Find the view for the last hovered sector
        /// </summary>
        public SectorView GetLastSectorViewFromInputPlane()
        {
            if (CheckSectorInputPosition(out var lastPosition))
            {
                // The sector model at the hovered cell is found first. Its view is then located by
                // matching Id with a predicate search.
                var sectorId = View.Model.GetSector((int) lastPosition.x, (int) lastPosition.y).Id;

                return _sectorController.Find(sector => sector.Id == sectorId);
            }

            return null;
        }
        
        #endregion

        #region Limbo Methods
        
        public Dictionary<RoomModel, Vector2> GetLimbo(BaseCamp baseCamp)
        {
            var rooms = new Dictionary<RoomModel, Vector2>();

            var limbo = baseCamp.GetLimbo();
            foreach (var limboRoom in limbo)
            {
                // Limbo ids are resolved to room models through the warehouse. Dictionary.Add
                // throws if Find yields null or the same model twice.
                rooms.Add(_roomsWarehouse.Find(limboRoom.Key), limboRoom.Value);
            }

            return rooms;
        }

        public void PutRoomInLimbo(BaseCamp baseCamp, string roomId, Vector2 gridPosition)
        {
            baseCamp.PutRoomInLimbo(roomId, gridPosition);
        }

        public RoomModel GetRoomFromLimbo(BaseCamp baseCamp, Vector2 gridPosition)
        {
            var roomId = baseCamp.GetRoomFromLimbo(gridPosition);
            // A null id means no room sits in limbo at that position.
            if (roomId == null)
            {
                return null;
            }

            return _roomsWarehouse.Find(roomId);
        }

        public void FlushLimbo(BaseCamp baseCamp)
        {
            baseCamp.FlushLimbo();
        }
        
        #endregion

        #region Skill Effects

        public void HighlightTarget(Skill.ETargetType target, bool toggle = true)
        {
            // Only the Room target type has an effect. Other target types do nothing.
            switch (target)
            {
                case Skill.ETargetType.Room:
                    View.HighlightHoveredRoom(toggle);
                    break;
            }
        }

        #endregion
        
        /// <summary>
        /// Finds the best position for a room, looking from the ground level outwards.<br/>
        /// Prioritizes the middle of the row.
        /// </summary>
        public Vector2 FindBestPositionForBuilding(BaseCamp baseCamp, RoomStaticModel room)
        {
            var result = new Vector2(-1, -1);

            // Rows are searched outward from ground, each higher row before the matching lower
            // one, and the ground row is tried twice at level 0. With GroundLevel 3 and Height 8
            // the order is 3, 3, 4, 2, 5, 1, 6, 0. If nothing fits, (-1, -1) is returned.
            var groundLevel = baseCamp.GroundLevel;
            for (var level = 0; level <= groundLevel; ++level)
            {
                // Level above ground
                if (groundLevel + level < baseCamp.Height)
                {
                    result = FindBestPositionForBuildingInRow(baseCamp, room, groundLevel + level);
                    if (IsSectorGridCoordinatesValid(baseCamp, result))
                    {
                        return result;
                    }
                }

                // Level under ground
                if (groundLevel - level >= 0)
                {
                    result = FindBestPositionForBuildingInRow(baseCamp, room, groundLevel - level);
                    if (IsSectorGridCoordinatesValid(baseCamp, result))
                    {
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Finds a valid position in a row, looking from the middle to the corners.
        /// </summary>
        private Vector2 FindBestPositionForBuildingInRow(BaseCamp baseCamp, RoomStaticModel room, int y)
        {
            // Columns are tried from the middle outward, right before left. With Width 7, half is
            // 3 and the order is 3, 3, 4, 2, 5, 1, 6, 0. Each failed CanBeBuilt call overwrites
            // PreviousLayoutCheckError.
            var half = Mathf.FloorToInt(baseCamp.Width / 2f);

            for (int rightLeft = 0; rightLeft <= half; ++rightLeft)
            {
                var x = half + rightLeft;
                if (CanBeBuilt(baseCamp, room, x, y))
                {
                    return new Vector2(x, y);
                }

                x = half - rightLeft;
                if (CanBeBuilt(baseCamp, room, x, y))
                {
                    return new Vector2(x, y);
                }
            }

            return new Vector2(-1, -1);
        }
        
        public Vector2 LeftmostAvailableSector(BaseCamp baseCamp, int y)
        {
            for (var x = 0; x < baseCamp.Width; ++x)
            {
                // Returns the column just left of the first occupied cell from the left. For
                // example, if column 4 is the first occupied, the result is (3, y). If column 0 is
                // occupied, the result is -1.
                if (!IsSectorAvailable(baseCamp, x, y))
                {
                    return new Vector2(x - 1, y);
                }
            }
            
            // In an empty row the fallback is Width / 2 - 1 with integer division, so Width 10
            // gives 4.
            return new Vector2(baseCamp.Width / 2 - 1, y);
        }
        
        public Vector2 RightmostAvailableSector(BaseCamp baseCamp, int y)
        {
            for (var x = baseCamp.Width - 1; x >= 0; --x)
            {
                // Returns two columns to the right of the first occupied cell found from the
                // right. For example, if column 6 is occupied, the result is (8, y).
                if (!IsSectorAvailable(baseCamp, x, y))
                {
                    return new Vector2(x + 2, y);
                }
            }
            
            // In an empty row the fallback is Width / 2 + 1, so Width 10 gives 6.
            return new Vector2(baseCamp.Width / 2 + 1, y);
        }

        public Vector2 ConvertRoomToGridPosition(Vector3 position, float roomHeight)
        {
            // The world position is shifted up by half of the room height plus the sector height
            // before rounding to a cell. For example, roomHeight 4 with a sector height of 2 gives
            // an offset of 3.
            return View.mouseToGrid.ConvertToGridPositionRounded(
                position + Vector3.up * (roomHeight + _roomsController.SectorDimensions.y) / 2);
        }
        
        #region Underground
        
        public void InitializeUnderground(BaseCamp baseCamp)
        {
            // The underground floor is laid out using the same sector dimensions as the rooms.
            _undergroundFloorController.Initialize(baseCamp, _roomsController.SectorDimensions);
        }

        public void RefreshUndegroundTiles(BaseCamp baseCamp)
        {
            // Visits every underground row (0 to GroundLevel - 1) one cell at a time.
            // ToggleUndergroundTile keeps the tiles hidden where rooms stand.
            for (var x = 0; x < baseCamp.Width; x++)
            {
                for (var y = 0; y < baseCamp.GroundLevel; y++)
                {
                    ShowUndergroundTile(baseCamp, x, y, 1, 1);
                }
            }
        }

        public void ShowUndergroundTile(BaseCamp baseCamp, Vector2 gridPosition, int width, int height)
        {
            ShowUndergroundTile(baseCamp, (int)gridPosition.x, (int)gridPosition.y, width, height);
        }
        
        public void ShowUndergroundTile(BaseCamp baseCamp, int x, int y, int width, int height)
        {
            ToggleUndergroundTile(baseCamp, x, y, width, height, true);
        }

        public void HideUndergroundTile(BaseCamp baseCamp, Vector2 gridPosition, int width, int height)
        {
            HideUndergroundTile(baseCamp, (int)gridPosition.x, (int)gridPosition.y, width, height);
        }
        public void HideUndergroundTile(BaseCamp baseCamp, int x, int y, int width, int height)
        {
            ToggleUndergroundTile(baseCamp, x, y, width, height, false);
        }

        private void ToggleUndergroundTile(BaseCamp baseCamp, int x, int y, int width, int height, bool toggle)
        {
            for (var tmpX = x; tmpX < x + width; ++tmpX)
            {
                for (var tmpY = y; tmpY < y + height; ++tmpY)
                {
                    // A cell holding a room is always switched off. A request to show a tile
                    // therefore only affects empty cells.
                    var hasRoom = (baseCamp.GetRoom(tmpX, tmpY) != null);
                    var shouldToggle = toggle;
                    if (hasRoom)
                    {
                        shouldToggle = false;
                    }
                    _undergroundFloorController.Toggle(tmpX, tmpY, shouldToggle);
                }
            }
        }
        #endregion

        public void UpdatePath()
        {
            // Runs as a Unity coroutine on this component.
            StartCoroutine(UpdatePathRoutine());
        }
        
        private IEnumerator UpdatePathRoutine()
        {
            // The pathfinder grid is configured from the camp first. The routine then yields one
            // frame at a time until AllRoomsReady, and only then shows the pathfinder.
            _pathfinderController.ConfigureGridAfterRoomsSetting(_pathfinderController.View.Model, View.Model);

            while (!_pathfinderController.AllRoomsReady)
            {
                yield return null;
            }

            _pathfinderController.Show(_pathfinderController.View.Model);
        }

        public RoomView GetRoomInBaseById(string id)
        {
            // A missing model or a missing view both log an error and return null.
            var roomInBase = View.Model.GetRoomById(id);
            
            if (roomInBase != null)
            {
                var objInBase = _roomsController.FindView(roomInBase);
                if (objInBase != null)
                {
                    return objInBase;
                }
            }
            
            Debug.LogError("Missing model or view in base for id " + id);
            return null;
        }
        
        public bool IsFriend(BaseCamp model, IFactionRelated other)
        {
            // Faction relations are answered by FactionsSystem, with the camp itself as one side.
            return _factionsSystem.IsFriend(model, other);
        }

        public bool IsNeutral(BaseCamp model, IFactionRelated other)
        {
            return _factionsSystem.IsNeutral(model, other);
        }

        public bool IsEnemy(BaseCamp model, IFactionRelated other)
        {
            return _factionsSystem.IsEnemy(model, other);
        }

        public float CalculateDefaultCameraZoom(BaseCamp baseCamp)
        {
            float zoom;
            // Zoom steps with room count: below 8 gives 24.5, from 8 to 14 gives 29, and 15 or
            // more gives 32. For example, 10 rooms gives 29.
            int roomCount = baseCamp.RoomsCount;
            
            if (roomCount < 8)
            {
                zoom = 24.5f;
            } else if (roomCount < 15)
            {
                zoom = 29;
            }
            else
            {
                zoom = 32;
            }

            return zoom;
        }
    }
}
