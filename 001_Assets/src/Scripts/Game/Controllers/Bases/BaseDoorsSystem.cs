/*
 * Keeps a per-sector grid of door obstacles for a base camp and rebuilds it from the camp's room
 * connections. Initialize must run first, to size the grid to the camp's width and height.
 * RefreshDoors then clears the old doors through CleanDoors and walks every row from left to
 * right. It creates a door view wherever a sector has a door connection on its left or right. A
 * door between two neighbouring sectors is a single shared element: the right door of one cell is
 * reused as the left door of the next, so two cells can hold the same element. The remaining
 * methods read a cell, refresh room references or set the faction on these elements.
 */
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using System;
using UnityEngine;
using Zenject;

public class BaseDoorsSystem
{
    /// <summary>
    /// Wraps one pooled door view. IsAlive starts true, and nothing in this class changes it.
    /// </summary>
    public class DoorObstacleElement
    {
        public DoorObstacleView View;
        public bool IsAlive;

        public DoorObstacleElement(DoorObstacleView view)
        {
            this.View = view;
            IsAlive = true;
        }
    }

    /// <summary>
    /// Holds the doors on the two sides of one sector cell. LeftDoorElement may be the same object
    /// as the RightDoorElement of the cell to its left, so freeing or clearing one side has to
    /// account for the neighbour.
    /// </summary>
    public class DoorsInSectorGroup
    {
        public DoorObstacleElement LeftDoorElement;
        public DoorObstacleElement RightDoorElement;
    }

    [Inject]
    private DoorObstaclesController _doorObstaclesController;

    [Inject]
    private RoomController _roomController;

    [Inject]
    private SectorController _sectorController;

    /// <summary>
    /// Indexed [x, y] by the camp's width and height. It is null until Initialize runs; after that
    /// every cell holds a non-null group.
    /// </summary>
    private DoorsInSectorGroup[,] _doorsPerSector;

    public void Initialize(BaseCamp baseCamp)
    {
        _doorsPerSector = new DoorsInSectorGroup[baseCamp.Width, baseCamp.Height];
        for (int x = 0; x < baseCamp.Width; ++x)
        {
            for (int y = 0; y < baseCamp.Height; ++y)
            {
                _doorsPerSector[x, y] = new DoorsInSectorGroup();
            }
        }
    }

    /// <summary>
    /// Returns every door view to the door obstacles controller and empties the cells. The camp
    /// passed in must have the same size as the one given to Initialize, or the loops index past
    /// the array.
    /// </summary>
    public void CleanDoors(BaseCamp baseCamp)
    {
        for (int x = 0; x < baseCamp.Width; ++x)
        {
            for (int y = 0; y < baseCamp.Height; ++y)
            {
                if (_doorsPerSector[x, y].LeftDoorElement != null)
                {
                    _doorObstaclesController.FreeView(_doorsPerSector[x, y].LeftDoorElement.View);
                    _doorsPerSector[x, y].LeftDoorElement = null;
                }
                if (_doorsPerSector[x, y].RightDoorElement != null)
                {
                    _doorObstaclesController.FreeView(_doorsPerSector[x, y].RightDoorElement.View);
                    // The outer loop runs over x, so column x + 1 is visited later. Clearing its
                    // shared left reference here keeps the same view from being freed twice. For
                    // example, a door shared by the right of (2,0) and the left of (3,0) is freed
                    // at (2,0) and then skipped at (3,0).
                    if (x + 1 < baseCamp.Width && _doorsPerSector[x + 1, y].LeftDoorElement == _doorsPerSector[x, y].RightDoorElement)
                        _doorsPerSector[x + 1, y].LeftDoorElement = null;
                    _doorsPerSector[x, y].RightDoorElement = null;
                }
            }
        }
    }

    /// <summary>
    /// Rows are scanned left to right. By the time a sector's left door is checked, the sector to
    /// its left already has its right door set, so that door can be shared.
    /// </summary>
    public void RefreshDoors(BaseCamp baseCamp)
    {
        CleanDoors(baseCamp);
        for (int y = 0; y < baseCamp.Height; ++y)
        {
            for (int x = 0; x < baseCamp.Width; ++x)
            {
                RoomModel roomModel = baseCamp.GetRoom(x, y);
                if (roomModel != null)
                {
                    // These room types get no doors, and their sectors are skipped.
                    if (roomModel is ExteriorWall || roomModel is Orchard || roomModel is InvisibleRoomModel)
                        continue;
                    // This is half a sector width, and doors sit this far to the left or right of
                    // the sector view's position. For example, a sector width of 4 places the
                    // doors 2 units to either side.
                    Vector3 offsetX = Vector3.right * _roomController.SectorDimensions.x * 0.5f;
                    RoomView roomView = _roomController.FindView(roomModel);
                    // A room can span several sectors in the row. Each covered sector, from x to x
                    // + Width - 1, is handled on its own.
                    for (int i = 0; i < roomModel.Width; i++)
                    {
                        var targetX = x + i;
                        var sector = baseCamp.GetSector(targetX, y);

                        if (sector == null)
                            continue;

                        var leftConnection = sector.GetConnection(Connection.EPosition.Left);

                        if (leftConnection != null && leftConnection.Type == Connection.EType.Door)
                        {
                            bool canCreateDoor = true;
                            if (targetX > 0)
                            {
                                // A right door already stands on the left neighbour, placed there
                                // by an earlier room or by the previous sector of this same room.
                                // It is shared instead of creating a second door at the same spot,
                                // and this room is added to its room references.
                                if (_doorsPerSector[targetX - 1, y].RightDoorElement != null)
                                {
                                    canCreateDoor = false;
                                    _doorObstaclesController.AddRoomReferences(_doorsPerSector[targetX - 1, y].RightDoorElement.View, roomView);
                                    _doorsPerSector[targetX, y].LeftDoorElement = _doorsPerSector[targetX - 1, y].RightDoorElement;
                                }
                            }
                            if (canCreateDoor)
                            {
                                // If the sector has no view, or any of the grid checks below fails
                                // (each one logs first), the rest of this sector is skipped, right
                                // door included. The loop then moves on to the next sector of the
                                // room.
                                SectorView sectorView = _sectorController.Find(viewModel => viewModel.Id == sector.Id);
                                if (sectorView == null)
                                    continue;
                                
                                if (_doorsPerSector == null)
                                {
                                    Debug.LogError("Missing _doorsPerSector");
                                    continue;
                                }
                                if (targetX < 0 || targetX >= _doorsPerSector.GetLength(0))
                                {
                                    Debug.LogError($"targetX {targetX} out of index.");
                                    continue;
                                }
                                if (y < 0 || y >= _doorsPerSector.GetLength(1))
                                {
                                    Debug.LogError($"j {y} out of index.");
                                    continue;
                                }
                                if (_doorsPerSector[targetX, y] == null)
                                {
                                    Debug.LogError("Missing reference in array.");
                                    continue;
                                }
                                // The new door takes its position from the sector view and is tied
                                // to the view of the room that owns the sector.
                                _doorsPerSector[targetX, y].LeftDoorElement = new DoorObstacleElement(_doorObstaclesController.CreateDoorObstacle(sectorView.transform.position - offsetX, roomView));
                            }
                        }
                        // Right doors are always created fresh. The sector to the right picks this
                        // door up as its left door when it is visited.
                        var rightConnection = sector.GetConnection(Connection.EPosition.Right);
                        if (rightConnection == null)
                            continue;

                        if (rightConnection.Type == Connection.EType.Door)
                        {
                            var sectorView = _sectorController.Find(viewModel => viewModel.Id == sector.Id);
                            if (sectorView == null)
                                continue;
                            if (_doorsPerSector == null)
                            {
                                Debug.LogError("Missing _doorsPerSector");
                                continue;
                            }
                            if (targetX < 0 || targetX >= _doorsPerSector.GetLength(0))
                            {
                                Debug.LogError($"targetX {targetX} out of index.");
                                continue;
                            }
                            if (y < 0 || y >= _doorsPerSector.GetLength(1))
                            {
                                Debug.LogError($"targetY {y} out of index.");
                                continue;
                            }
                            if (_doorsPerSector[targetX, y] == null)
                            {
                                Debug.LogError("Missing reference in array.");
                                continue;
                            }
                            _doorsPerSector[targetX, y].RightDoorElement = new DoorObstacleElement(_doorObstaclesController.CreateDoorObstacle(sectorView.transform.position + offsetX, roomView));
                        }
                    }
                    // Jumps past the sectors this room covered, so together with the loop's ++x
                    // the scan resumes just after the room. For example, a width-3 room at x = 2
                    // covers 2 to 4, and the next check is at x = 5.
                    x += roomModel.Width - 1;
                }
            }
        }
    }

    /// <summary>
    /// Returns the group stored in the grid itself, so callers see and change the live elements.
    /// Indices outside the grid throw.
    /// </summary>
    public DoorsInSectorGroup GetDoorsInSector(int gridX, int gridY)
    {
        return _doorsPerSector[gridX, gridY];
    }

    /// <summary>
    /// Asks the door obstacles controller to refresh the room references of both doors in the cell.
    /// A shared door is refreshed from whichever of its two cells is passed.
    /// </summary>
    public void UpdateDoorsInSector(int gridX, int gridY)
    {
        var doors = _doorsPerSector[gridX, gridY];
        if (doors.LeftDoorElement != null)
        {
            _doorObstaclesController.UpdateRoomReferences(doors.LeftDoorElement.View);
        }
        if (doors.RightDoorElement != null)
        {
            _doorObstaclesController.UpdateRoomReferences(doors.RightDoorElement.View);
        }
    }

    /// <summary>
    /// Assigns the faction to the model of every door in the grid. A shared door is reached from
    /// both of its cells and simply receives the same value twice. Initialize must have run,
    /// because the grid's bounds are read.
    /// </summary>
    public void SetFaction(Faction faction)
    {
        for (int y = 0; y < _doorsPerSector.GetLength(1); y++)
        {
            for (int x = 0; x < _doorsPerSector.GetLength(0); x++)
            {
                var sectorDoors = _doorsPerSector[x, y];
                if (sectorDoors != null)
                {
                    if (sectorDoors.LeftDoorElement != null)
                    {
                        sectorDoors.LeftDoorElement.View.Model.Faction = faction;
                    }
                    if (sectorDoors.RightDoorElement != null)
                    {
                        sectorDoors.RightDoorElement.View.Model.Faction = faction;
                    }
                }
            }
        }
    }
}
