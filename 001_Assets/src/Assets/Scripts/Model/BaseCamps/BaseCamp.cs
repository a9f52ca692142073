/*
 * Models a base camp as a Width by Height grid of rooms sized by the static template, together
 * with a list of placed rooms, a grid of per-cell sectors created once in the constructor, a
 * per-cell reachability grid and a map of rooms held in limbo by id. Placement goes through
 * AddRoom, which calls RefreshRoom to check cells with FitsIn and IsRoomAbleToMove, write the room
 * into every cell it covers and give it each cell's sector; only after that is the room appended
 * to the list. The grid and the list are meant to change together: RemoveRoom clears a cell and
 * the list entry in one step. Clone and Populate build one camp from another by replaying room
 * placements and then copying reachability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Utils.Data;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Model.BaseCamps
{
    /// <summary>
    /// Static template holding the grid size in cells and the row index that RefreshRoom compares
    /// against when marking ground cells reachable.
    /// </summary>
    public class BaseCampStaticModel
    {
        public string id;
        public int width;
        public int height;
        public int ground_level;

        public const int DEFAULT_WIDTH = 16;
        public const int DEFAULT_HEIGHT = 6;
        public const int DEFAULT_GROUND_LEVEL = 3;
    }

    /// <summary>
    /// Per-instance data; BaseCamp.Id reads and writes id here, and Clone carries templateId over
    /// unchanged.
    /// </summary>
    public class BaseCampDynamicModel
    {
        public string id;
        public string templateId;
    }

    public class BaseCamp : IModel, IEnumerable<RoomModel>, ICloneable, IFactionRelated
    {
        [Inject] private RoomModel.CopyFactory _roomCopyFactory;
        /// <summary>
        /// Used only by Clone, together with _roomCopyFactory, to build a new camp and copies of
        /// its rooms.
        /// </summary>
        [Inject] private Factory _baseCampFactory;
        [Inject] private DiContainer _zenject;

        /// <summary>
        /// Clone adds the same Character instances to the copy, so both camps share these objects.
        /// </summary>
        public List<Character> Characters;

        /// <summary>
        /// Each cell holds the room that covers it, so a room spanning several cells appears in
        /// each of those cells.
        /// </summary>
        private GridWithBorder<RoomModel> _rooms;
        /// <summary>
        /// Maps a room id to the grid position it was parked at; GetRoomFromLimbo looks entries up
        /// by position.
        /// </summary>
        private Dictionary<string, Vector2> _limboRooms;
        /// <summary>
        /// One entry per successful AddRoom, in insertion order; enumeration, lookups by id and
        /// placeholder removal all go through this list.
        /// </summary>
        private List<RoomModel> _roomsList;
        private GridWithBorder<bool> _isReachable;

        public BaseCamp(BaseCampStaticModel template, BaseCampDynamicModel data)
        {
            Template = template;
            Data = data;

            // Width and Height read Template, so these allocations have to come after Template is
            // assigned above.
            _rooms = new GridWithBorder<RoomModel>(Width, Height, 1, 1, 1, 1);
            _roomsList = new List<RoomModel>(Width * Height);
            _limboRooms = new Dictionary<string, Vector2>();
            _isReachable = new GridWithBorder<bool>(Width, Height, 1, 1, 1, 1);
            Sectors = new GridWithBorder<Sector>(Width, Height, 1, 1, 1, 1);

            Characters = new List<Character>();

            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    // Sector ids combine the camp id and the cell, e.g. camp "home" at cell 3,1
                    // gives "home_sector_3_1".
                    var s = new Sector(Id + "_sector_" + x + "_" + y, x, y);
                    Sectors[x, y] = s;
                }
            }
        }

        public BaseCampStaticModel Template { get; private set; }
        public BaseCampDynamicModel Data { get; private set; }

        public string Id
        {
            get { return Data.id; }
            set { Data.id = value; }
        }

        public string TemplateId
        {
            get { return Template.id; }
        }

        public int Width
        {
            get { return Template.width; }
        }

        public int Height
        {
            get { return Template.height; }
        }

        public int GroundLevel
        {
            get { return Template.ground_level; }
        }

        #region IFactionRelated implementation

        /// <summary>
        /// RefreshRoom copies this onto each room when it is placed; rooms that are already placed
        /// are not updated if it changes later.
        /// </summary>
        public Faction Faction { get; set; }

        #endregion

        public int RoomsCount
        {
            get { return _rooms.Count; }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so edits made through it do not touch the
        /// grid.
        /// </summary>
        public List<RoomModel> RoomList
        {
            get { return _roomsList; }
        }

        public GridWithBorder<Sector> Sectors { get; private set; }

        public RoomModel GetRoom(Vector2 gridPosition)
        {
            // The casts truncate toward zero, so (2.9, 1.2) reads cell 2,1.
            return GetRoom((int) gridPosition.x, (int) gridPosition.y);
        }

        public RoomModel GetRoom(int x, int y)
        {
            // Out-of-range coordinates return null rather than indexing the grid, the same as for
            // an empty cell.
            if (x < 0 || x >= Width)
                return null;
            if (y < 0 || y >= Height)
                return null;

            return _rooms[x, y];
        }

        public Sector GetSector(int x, int y)
        {
            if (x < 0 || x >= Width)
                return null;
            if (y < 0 || y >= Height)
                return null;

            return Sectors[x, y];
        }

        public RoomModel this[int x, int y]
        {
            get
            {
                if (x < 0 || x >= Width)
                    return null;
                if (y < 0 || y >= Height)
                    return null;

                return _rooms[x, y];
            }
        }

        public bool AddRoom(RoomModel room, Vector2 gridPosition)
        {
            return AddRoom(room, (int) gridPosition.x, (int) gridPosition.y);
        }

        /// <summary>
        /// Only a successful placement adds the room to _roomsList.
        /// </summary>
        public bool AddRoom(RoomModel room, int x, int y, bool replace = false)
        {
            var res = RefreshRoom(room, x, y, replace);

            if (!res)
                return false;

            _roomsList.Add(room);

            return true;
        }

        // This is implemented as private (not public)
        // because it does not add the room to the list
        // and it's not a valid player action
        private bool RefreshRoom(RoomModel room, int x, int y, bool replace = false)
        {
            // With replace set, the fit check is skipped and any occupied cells are cleared
            // further down instead of rejected.
            if (!FitsIn(room, x, y) && !replace)
            {
                return false;
            }

            // Resize runs before Width and Height are read for the loops below.
            room.Resize();

            for (var i = x; i < x + room.Width; i++)
            {
                for (var j = y; j < y + room.Height; j++)
                {
                    if (!IsRoomAbleToMove(room, i, j))
                    {
                        // Clearing the occupant's cell also removes that occupant from _roomsList
                        // through RemoveRoom.
                        if (replace)
                        {
                            RemoveRoom(i, j);
                        }
                        else
                        {
                            Debug.LogError("Failed to place room " + room.Id + " at " + i + "," + j + ". Place is taken by " + GetRoom(i, j).Id);
                            return false;
                        }
                    }

                    // Sectors are given by offset from the room's origin, e.g. a room at 5,2
                    // covering cell 6,3 receives that sector as local 1,1.
                    room.AssignSector(i - x, j - y, Sectors[i, j]);
                    _rooms[i, j] = room;

                    // When the room's origin row equals GroundLevel, every cell it covers is
                    // marked reachable.
                    if (y == GroundLevel)
                        _isReachable[i, j] = true;
                }

                room.X = x;
                room.Y = y;
            }

            room.IsPlaced = true;
            room.Faction = Faction;
            // Called after every cell's sector has been assigned and the faction set.
            room.SetupDefaultSectors();

            return true;
        }

        /// <summary>
        /// Walks the footprint from the room's X,Y and reports failure if any cell is held by
        /// another room or cannot be cleared; IsPlaced becomes false either way.
        /// </summary>
        public bool RemoveRoom(RoomModel room)
        {
            var success = true;

            for (var x = room.X; x < room.X + room.Width; x++)
            {
                for (var y = room.Y; y < room.Y + room.Height; y++)
                {
                    if (_rooms[x, y] != room || !RemoveRoom(x, y))
                        success = false;
                }
            }

            room.IsPlaced = false;

            return success;
        }

        public bool RemoveRoom(int x, int y)
        {
            // HasRoom is false for empty cells and for invisible rooms, so neither is removed
            // here.
            if (HasRoom(x, y))
            {
                //fetch the root room position
                var r = GetRoom(x, y);
                // The sector is freed by its offset from the room's origin, the same way
                // RefreshRoom assigned it.
                r.FreeSector(x - r.X, y - r.Y);

                _roomsList.Remove(_rooms[x, y]);

                _rooms[x, y] = null;

                return true;
            }

            return false;
        }

        public bool HasRoom(Vector2 position)
        {
            return HasRoom((int) position.x, (int) position.y);
        }

        /// <summary>
        /// Invisible rooms count as no room here; HasInvisibleRoom is the check that reports them.
        /// </summary>
        public bool HasRoom(int x, int y)
        {
            var room = GetRoom(x, y);

            if (room == null)
                return false;

            if (room is InvisibleRoomModel)
                return false;

            return true;
        }

        public bool HasInvisibleRoom(Vector2 position)
        {
            return HasInvisibleRoom((int) position.x, (int) position.y);
        }

        public bool HasInvisibleRoom(int x, int y)
        {
            var room = GetRoom(x, y);

            if (room == null)
                return false;

            return room is InvisibleRoomModel;
        }

        /// <summary>
        /// A cell inside the grid can be built on when it is empty or holds an exterior wall.
        /// </summary>
        public bool IsAvailableToBuild(int x, int y)
        {
            if (x < 0 || x >= Width)
                return false;
            if (y < 0 || y >= Height)
                return false;

            var r = GetRoom(x, y);
            if (r is ExteriorWall)
                return true;

            if (r == null)
                return true;

            return false;
        }

        /// <summary>
        /// Same rules as IsAvailableToBuild, plus cells already held by targetRoom itself, so a
        /// room can be placed again over its own footprint.
        /// </summary>
        public bool IsRoomAbleToMove(RoomModel targetRoom, int x, int y)
        {
            if (x < 0 || x >= Width)
                return false;
            if (y < 0 || y >= Height)
                return false;

            var r = GetRoom(x, y);

            if (r is ExteriorWall)
                return true;
            if (r == null)
                return true;
            if (r != null && targetRoom == r)
                return true;

            return false;
        }

        /// <summary>
        /// The size checks only cover the far edges, e.g. a 3-wide room at x 14 in a 16-wide camp
        /// gives 17 &gt; 16 and fails; cells below zero fail in IsRoomAbleToMove.
        /// </summary>
        public bool FitsIn(RoomModel targetRoom, int x, int y)
        {
            if (x + targetRoom.Width > Width)
                return false;

            if (y + targetRoom.Height > Height)
                return false;

            for (int i = x; i < x + targetRoom.Width; i++)
            {
                for (var j = y; j < y + targetRoom.Height; j++)
                {
                    if (!IsRoomAbleToMove(targetRoom, i, j))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public void SetAsReachable(int x, int y, bool isReachable)
        {
            _isReachable[x, y] = isReachable;
        }

        public bool IsReachable(int x, int y)
        {
            if (x < 0 || x >= _isReachable.GetLength(0))
                return false;
            if (y < 0 || y >= _isReachable.GetLength(1))
                return false;

            return _isReachable[x, y];
        }

        public void ResetRechabilityState()
        {
            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    _isReachable[x, y] = false;
                }
            }
        }

        public void RemovePlaceholder(string id)
        {
            // FindAll returns a separate list, so RemoveRoom can change _roomsList while this loop
            // runs.
            var placeholders = _roomsList.FindAll(i => (i.Id.Contains(id) && i.Id.Contains("PLACEHOLDER")));

            foreach (var placeholder in placeholders)
            {
                RemoveRoom(placeholder);
            }
        }

        public void RemoveAllPlaceholders()
        {
            var placeholders = _roomsList.FindAll(i => (i.Id.Contains("PLACEHOLDER")));

            foreach (var placeholder in placeholders)
            {
                RemoveRoom(placeholder);
            }
        }

        /// <summary>
        /// Compares against Data.id and returns null when no room matches.
        /// </summary>
        public RoomModel GetRoomById(string targetId)
        {
            return _roomsList.Find(i => i.Data.id == targetId);
        }

        #region IEnumerable implementation

        /// <summary>
        /// Enumerates _roomsList, so a room covering several cells is yielded once.
        /// </summary>
        public IEnumerator<RoomModel> GetEnumerator()
        {
            return _roomsList.GetEnumerator();
        }

        #endregion

        #region IEnumerable implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _roomsList.GetEnumerator();
        }

        #endregion

        #region ICloneable implementation

        public object Clone()
        {
            // The clone's id gets a suffix, e.g. "camp" becomes "camp_clone".
            var baseCampData = new BaseCampDynamicModel {id = Data.id + "_clone", templateId = Data.templateId};
            var clone = _baseCampFactory.Create(Template, baseCampData);
            clone.Faction = Faction;

            foreach (var room in this)
            {
                // Each room is copied through the factory and added at the same origin as the
                // original.
                var clonedRoom = _roomCopyFactory.Create(room);

                clone.AddRoom(clonedRoom, room.X, room.Y);
            }

            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    // Reachability is copied after the rooms are added, so it replaces any ground
                    // cells AddRoom marked and matches the source exactly.
                    clone.SetAsReachable(x, y, IsReachable(x, y));
                }
            }
            
            foreach (var character in Characters)
            {
                clone.Characters.Add(character);
            }

            return clone;
        }

        #endregion

        /// <summary>
        /// Clears every grid cell but keeps _roomsList, then updates each listed room from the room
        /// with the same id in r and places it again at its stored X,Y without adding it to the
        /// list a second time.
        /// </summary>
        public void Populate(BaseCamp r)
        {
            for (var i = 0; i < _rooms.Width; i++)
            {
                for (var j = 0; j < _rooms.Height; j++)
                {
                    _rooms[i, j] = null;
                }
            }

            foreach (var room in this)
            {
                room.Populate(r.GetRoomById(room.Id));
                RefreshRoom(room, room.X, room.Y);
            }

            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    // Copied last so r's reachability replaces whatever RefreshRoom marked during
                    // placement.
                    SetAsReachable(x, y, r.IsReachable(x, y));
                }
            }
        }

        public override string ToString()
        {
            var log = Id + "\n";

            // Rows are printed from Height-1 down to 0, so the top row comes first; each cell
            // shows the first two characters of its room's template id, or blanks.
            for (int j = Height - 1; j >= 0; j--)
            {
                for (int i = 0; i < Width; i++)
                {
                    string room;
                    if (_rooms[i, j] != null)
                        room = _rooms[i, j].Template.id.Substring(0, 2);
                    else
                        room = "  ";
                    log += "[" + room + "]";
                }

                log += "\n";
            }

            return log;
        }

        public Dictionary<string, Vector2> GetLimbo()
        {
            return _limboRooms;
        }

        public void PutRoomInLimbo(string roomId, Vector2 gridPosition)
        {
            Vector2 test;

            // Inserts the id or overwrites its stored position.
            if (_limboRooms.TryGetValue(roomId, out test))
                _limboRooms[roomId] = gridPosition;
            else
                _limboRooms.Add(roomId, gridPosition);
        }

        public string GetRoomFromLimbo(Vector2 gridPosition)
        {
            // Linear scan by position; the first match is removed and its id returned, and the
            // method returns right after the removal, so enumeration does not continue on the
            // changed dictionary.
            foreach (var limboRoom in _limboRooms)
            {
                if (limboRoom.Value == gridPosition)
                {
                    _limboRooms.Remove(limboRoom.Key);
                    return limboRoom.Key;
                }
            }

            return null;
        }

        public void FlushLimbo()
        {
            // Replaces the dictionary instead of clearing it, so a dictionary obtained earlier
            // from GetLimbo keeps its old entries.
            _limboRooms = new Dictionary<string, Vector2>();
        }

        /// <summary>
        /// Zenject factory that builds a camp from a template and its dynamic data; Clone uses it.
        /// </summary>
        public class Factory : Factory<BaseCampStaticModel, BaseCampDynamicModel, BaseCamp>
        {
        }
    }
}
