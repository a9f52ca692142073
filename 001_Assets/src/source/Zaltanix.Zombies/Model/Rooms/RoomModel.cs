using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Controller.Rooms.Slots.Fighters;
using Zaltanix.Zombies.Controller.Rooms.Slots.Workers;
using Zaltanix.Zombies.Controller.WorldMap;
using Zaltanix.Zombies.Data.Backend.Source.Rooms;
using Zaltanix.Zombies.Model.Animations;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Characters.Components;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Combat.Weapons;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Rooms.Properties;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Parameters.Custom;
using Zaltanix.Zombies.Utils;
using zaltanix.zombies.protocol;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using zaltanix.buildings;
using zaltanix.improvements;

namespace Zaltanix.Zombies.Model.Rooms
{
	/// <summary>
	/// All the data needed to build a room instance. This data can then be loaded or saved on a user's play session
	/// to then register in the user's spaceship, and at a specific place in the world map.
	/// </summary>
	public class RoomModel: IModel, IFactionRelated
	{
		#region Factory
		/// <summary>
		/// The factory arguments match the public constructor: template first, then the dynamic
		/// data.
		/// </summary>
		public class Factory: Zenject.Factory<RoomStaticModel, RoomDynamicModel, RoomModel>
		{
			
		}
        #endregion
        
        #region CopyFactory
        public class CopyFactory : Zenject.Factory<RoomModel, RoomModel>
        {

        }
        #endregion

        #region Attributes
        public enum EType
        {
            None,
            Production,
            Defense,
            Access
        }

        /// <summary>
        /// These two flags, together with IsPlunderTarget, decide CanBePlundered.
        /// </summary>
        public bool isBeingPlundered;
        public bool hasBeenPlundered;
        /// <summary>
        /// Indexed [x, y] and sized Width by Height of the current Building.
        /// </summary>
        protected Sector[,] _sectors;
        #endregion
        
        #region Accessors
        /// <summary>
        /// Id of the room instance.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; set; }

        /// <summary>
        /// Defines the room type.
        /// </summary>
        /// <value>The template.</value>
        public RoomStaticModel Template { get; private set; }

        /// <summary>
        /// Defines the modifiable data of the room.
        /// </summary>
        /// <value>The data.</value>
        public RoomDynamicModel Data { get; private set; }

        /// <summary>
        /// The building that represents the room. The building contains the resources generation, stocking data.
        /// </summary>
        /// <value>The building.</value>
        public Building Building { get; set; }
        
        /// <summary>
        /// Type of the room.
        /// </summary>
        /// <value>The type.</value>
        public EType Type { get { return Template.type.ToEnum(EType.None); } }

        /// <summary>
        /// Position of the bottom left corner, in the spaceship's grid.
        /// </summary>
        /// <value>The x.</value>
        public int X
        {
            get
            {
                return Data.x;
            }
            set
            {
                Data.x = value;
            }
        }

        /// <summary>
        /// Position of the bottom left corner, in the spaceship's grid.
        /// </summary>
        /// <value>The y.</value>
        public int Y
        {
            get
            {
                return Data.y;
            }
            set
            {
                Data.y = value;
            }
        }

        /// <summary>
        /// Width of the room in the spaceship's grid (number of rooms), depends on the room building
        /// </summary>
        /// <value>The width.</value>
        public int Width { get { return Building.Width; } }

        /// <summary>
        /// Height of the room in the spaceship's grid (number of rooms), depends on the room building
        /// </summary>
        /// <value>The height.</value>
        public int Height { get { return Building.Height; } }

        /// <summary>
        /// Is the room placed in the spaceship?
        /// </summary>
        /// <value><c>true</c> if this instance is placed; otherwise, <c>false</c>.</value>
        public bool IsPlaced
        {
            get
            {
                // Any nonzero value reads as placed. Writing stores only 0 or 1.
                return Data.b_is_placed == 0 ? false : true;
            }
            set
            {
                Data.b_is_placed = value ? 1 : 0;
            }
        }

        /// <summary>
        /// The level of the building (the buildings are the only element that receive an upgrade level, all the other
        /// components of the rooms are improvements that have a different state: not built, built, active)
        /// </summary>
        /// <value>The level.</value>
        public int Level { get { return Building.Level; } }

        /// <summary>
        /// The maximum level for this building
        /// </summary>
        /// <value>The level.</value>
        public int MaxLevel { get { return Building.MaxLevel; } }

        /// <summary>
        /// The static building template id.
        /// </summary>
        /// <value>The type of the building.</value>
        public string BuildingType { get { return Template.building_static_id; } }

        /// <summary>
        /// Characters assigned to fight in this room
        /// </summary>
        /// <value>The characters.</value>
        public Character[] Fighters { get; protected set; }

        /// <summary>
        /// Characters assigned to work in this room
        /// </summary>
        /// <value>Character</value>
        public Character[] Workers { get; protected set; }

        /// <summary>
        /// Characters assigned to this room
        /// </summary>
        /// <value>Character</value>
        public List<Character> Characters { get; protected set; }

        /// <summary>
        /// The available improvements that can be installed in the room (excluding the main improvement, which is always installed)
        /// </summary>
        /// <value>The improvements.</value>
        public RoomImprovement[] Improvements { get; protected set; }

        /// <summary>
        /// In the room, improvements can be placed in a grid. The size of the grid is double the room extension (in the room grid),
        /// minus one improvement per room of the same size and without improvements bigger than one unit.
        /// </summary>
        /// <value>The improvements grid.</value>
        public RoomImprovement[,] ImprovementsGrid { get; protected set; }

        /// <summary>
        /// Default improvements that are usually built when a new room is placed in the spaceship
        /// </summary>
        /// <value>The initial improvements.</value>
        public string[] InitialImprovements
        {
            get
            {
                return Template.initial_improvements;
            }
        }

        /// <summary>
        /// The faction this room belongs to. (For now usually the player's.)
        /// </summary>
        /// <value>The faction.</value>
        public Faction Faction
        {
            get; set;
        }

        /// <summary>
        /// The improvement that defines the room's building (e.g., Energy Forge is the defined improvement for a Factory building).
        /// </summary>
        /// <value>The main improvement.</value>
        public RoomImprovement MainImprovement { get; protected set; }
        /// <summary>
        /// Is this room a plunder target (i.e.: a warehouse or a fake warehouse)
        /// </summary>
        /// <value></value>
        public bool IsPlunderTarget { get; private set; }
        /// <summary>
        /// Is this room a fake warehouse?
        /// </summary>
        /// <value></value>
        public bool IsFakeRoom { get; private set; }
        /// <summary>
        /// Can this room be plundered? (can be false for Warehouse and FakeWarehouse if they have already been pilfered)
        /// </summary>
        /// <value></value>
        public bool CanBePlundered { get { return !hasBeenPlundered && !isBeingPlundered && IsPlunderTarget; } }
        /// <summary>
        /// Is this the main building?
        /// </summary>
        /// <value></value>
        public bool IsMainBuilding { get; private set; }

        /// <summary>
        /// If at least one improvement that can be built/destroyed is present in the room.
        /// </summary>
        /// <value></value>
        public bool HasEditableImprovements
        {
            get
            {
                // Only Built improvements count, and unset slots are skipped.
                foreach (RoomImprovement ri in Improvements)
                {
                    if (ri != null && ri.Type == RoomImprovement.EType.Built)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        public RoomModel(RoomStaticModel template, RoomDynamicModel data)
        {
            Id = data.id;
            Template = template;
            Data = data;
            
            // Building is not assigned yet at this point, so a 2x1 placeholder is always created
            // here. Width and Height below come from it until SetBuildingTemplate replaces it.
            if (Building == null)
            {
                BuildingStaticModel buildingSM = new BuildingStaticModel();
                buildingSM.width = 2;
                buildingSM.height = 1;
                
                BuildingDynamicModel buildingDM = new BuildingDynamicModel();
                Building = new Building(buildingSM, buildingDM);
            }
            
            _sectors = new Sector[Width, Height];

            // The level is clamped to the last entry. The fighter array is never narrower than the
            // room: with Width 2 and 1 slot at this level, 2 fighter slots are made.
            int fSlots = template.fighter_slots[Mathf.Clamp(data.level, 0, template.fighter_slots.Length - 1)];
            fSlots = Math.Max(Width, fSlots);
            Fighters = new Character[fSlots];

            Workers = new Character[template.worker_slots[Mathf.Clamp(data.level, 0, template.worker_slots.Length - 1)]];
            Characters = new List<Character>(Fighters.Length + Workers.Length);

            // Stored ids are padded to the slot count of the last level so later upgrades keep
            // their indices. data.workers must not hold more entries than that count, and
            // worker_slots must be non-empty. Empty slots stay null.
            string[] workersIds = new string[template.worker_slots[template.worker_slots.Length - 1]];
            if (data.workers!= null)
            {
                //UPDATE THE ROOM WORKERS ARRAY TO INCLUDE THE MAXIMUM NUMBER OF SLOTS
                for (int i = 0; i < data.workers.Length; i++)
                {
                    workersIds[i] = data.workers[i];
                }
            }
            data.workers = workersIds;

            // Same padding for fighters, to the last fighter_slots entry, without the Width
            // minimum used for Fighters.
            string[] fightersIds = new string[template.fighter_slots[template.fighter_slots.Length - 1]];
            if (data.fighters!=null)
            {
                //UPDATE THE ROOM FIGHTERS ARRAY TO INCLUDE THE MAXIMUM NUMBER OF SLOTS
                for (int i = 0; i < data.fighters.Length; i++)
                {
                    fightersIds[i] = data.fighters[i];
                }
            }
            data.fighters = fightersIds;                      

            // A template without improvements gives empty arrays instead of null.
            if (template.improvements != null)
            {
                Improvements = new RoomImprovement[template.improvements.Length];
            }
            else
            {
                Improvements = new RoomImprovement[0];
            }
            
            
            string[] improvementsIds = new string[0];
            if (template.improvements != null)
            {
                improvementsIds = new string[template.improvements.Length];
            }
            
            // Stored ids beyond the template's improvement count are dropped; missing ones stay
            // null.
            if (data.improvements != null)
            {
                //UPDATE THE ROOM IMPROVEMENTS ARRAY TO INCLUDE THE MAXIMUM NUMBER OF IMPROVEMENTS
                for (int i = 0; i < data.improvements.Length && i < improvementsIds.Length; i++)
                {
                    improvementsIds[i] = data.improvements[i];
                }
            }
            data.improvements = improvementsIds;

            // These flags are derived from template ids here and again in Populate.
            IsMainBuilding = Template.building_static_id == "MAIN_BUILDING";
            RefreshIsPlunderTarget();
            RefreshIsFakeRoom();
        }
        
        protected RoomModel(RoomModel r)
        {
            Copy(r);
        }

        /// <summary>
        /// A fresh Data receives the values; everything else is shared with r.
        /// </summary>
        public void Copy(RoomModel r)
        {
            Data = new RoomDynamicModel();
            Populate(r);
        }

        /// <summary>
        /// Only Data is copied value by value, through Data.Populate. Building, sectors, slot
        /// arrays, the Characters list and the improvements are the same instances as r's, so
        /// changing slots in one room changes them in the other.
        /// </summary>
        public void Populate(RoomModel r)
        {
            Id = r.Id;
            Data.Populate(r.Data);

            Template = r.Template;

            Building = r.Building;
            // Same 2x1 placeholder as in the constructor when r has no building.
            if (Building == null)
            {
                BuildingStaticModel buildingSM = new BuildingStaticModel();
                buildingSM.width = 2;
                buildingSM.height = 1;

                BuildingDynamicModel buildingDM = new BuildingDynamicModel();
                Building = new Building(buildingSM, buildingDM);
            }

            _sectors = r._sectors;

            Fighters = r.Fighters;
            Workers = r.Workers;
            Characters = r.Characters;

            MainImprovement = r.MainImprovement;
            Improvements = r.Improvements;
            ImprovementsGrid = r.ImprovementsGrid;
            RefreshIsPlunderTarget();
            RefreshIsFakeRoom();
        }

        /**
         * Sets and memorizes if this room is a plunder target
         */
        private void RefreshIsPlunderTarget(){
            // Plunder status depends only on the template id.
            IsPlunderTarget = (Template.id == "warehouse" || Template.id == "fakeWarehouse");  
        }

        /**
         * Sets and memorizes if this room is a fake room for the plundering mechanic
         */
        private void RefreshIsFakeRoom(){
            IsFakeRoom = (Template.id == "fakeWarehouse");  
        }

        public string GetProducedResourceId()
        {
            return GetProducedResourceId(Level);
        }

        public string GetProducedResourceId(int level)
        {
            // Levels past the last entry use the last value; negative levels use the first.
            int levelIndex = Mathf.Clamp(level, 0, Building.Template.resource_produced.Length - 1);
            return Building.Template.resource_produced[levelIndex];
        }

        public int GetProductionAmount()
        {
            return GetProductionAmount(Level);
        }

        public int GetProductionAmount(int level)
        {
            int levelIndex = Mathf.Clamp(level, 0, Building.Template.resource_production.Length - 1);

            int amount = Building.Template.resource_production[levelIndex];

            float productionMultiplier = 0;

            foreach (Character worker in Workers)
            {
                if (worker != null)
                {
                    productionMultiplier += worker.GetTotalProduction();
                }
            }

            // Worker bonuses add up and scale the base amount, and the cast truncates. Example: a
            // base of 100 with bonuses 0.1 and 0.25 gives 100 * 1.35 = 135; a base of 10 with a
            // 0.333 bonus gives 13.
            amount = (int)(amount * (1 + productionMultiplier));

            return amount;
        }

        public int GetResourceStorage()
        {
            return GetResourceStorage(Level);
        }

        public int GetResourceStorage(int level)
        {
            int levelIndex = Mathf.Clamp(level, 0, Building.Template.resource_storage.Length - 1);
            return Building.Template.resource_storage[levelIndex];
        }

        public int GetResourceStoredAmount()
        {
            return Building.Data.storedResources;
        }

        public bool IsImprovementBuilt(int improvementIndex)
        {
            // No bounds check: the index must be within b_improvements_built.
            return Data.b_improvements_built[improvementIndex] == 1;
        }

       /// <summary>
        /// If the size of the building has been changed (e.g.: upgraded) this method regenerates the data arrays, and keeps the previous references as much as possible.
        /// </summary>
        public void Resize()
        {
            // Overlapping cells keep their sector. Cells outside the new size are dropped, and new
            // cells start as null.
            Sector[,] newSectors = new Sector[Width, Height];
            
            int xMin = Mathf.Min(newSectors.GetLength(0), _sectors.GetLength(0));
            int yMin = Mathf.Min(newSectors.GetLength(1), _sectors.GetLength(1));

            if (_sectors != null)
            {
                for (int x = 0; x < xMin; x++)
                {
                    for (int y = 0; y < yMin; y++)
                    {
                        newSectors[x, y] = _sectors[x, y];
                    }
                }
            }

            _sectors = newSectors;

            // The improvements grid is twice the room in each direction: a 2x1 room gives a 4x2
            // grid. The same keep-overlap rule applies.
            RoomImprovement[,] newImprovementsGrid = new RoomImprovement[Width * 2, Height * 2];

            if (ImprovementsGrid != null)
            {
                for (int x = 0; x < newImprovementsGrid.GetLength(0); x++)
                {
                    for (int y = 0; y < newImprovementsGrid.GetLength(1); y++)
                    {
                        if (x < ImprovementsGrid.GetLength(0) && y < ImprovementsGrid.GetLength(1))
                        {
                            newImprovementsGrid[x, y] = ImprovementsGrid[x, y];
                        }
                    }
                }
            }

            ImprovementsGrid = newImprovementsGrid;
        }

        /// <summary>
        /// If the number of fighters' slots has been changed (e.g.: upgraded) this method regenerates the data arrays.
        /// </summary>
        public void ResizeFightersSlots(int capacity)
        {
            // Only grows. A smaller capacity leaves both arrays as they are, and occupied slots
            // keep their index.
            if (Data.fighters.Length < capacity)
            {
                string[] fightersData = new string[capacity];
                if (Data.fighters != null)
                {
                    for (int i = 0; i < Data.fighters.Length; i++)
                    {
                        fightersData[i] = Data.fighters[i];
                    }
                }
                Data.fighters = fightersData;
            }

            if (Fighters.Length < capacity)
            {
                Character[] fighters = new Character[capacity];
                if (Fighters != null)
                {
                    for (int i = 0; i < Fighters.Length; i++)
                    {
                        fighters[i] = Fighters[i];
                    }
                }
                Fighters = fighters;
            }
        }

        /// <summary>
        /// If the number of workers' slots has been changed (e.g.: upgraded) this method regenerates the data arrays.
        /// </summary>
        public void ResizeWorkersSlots(int capacity)
        {
            // Same grow-only rule for workers.
            if (Data.workers.Length < capacity)
            {
                string[] workersData = new string[capacity];
                if (Data.workers != null)
                {
                    for (int i = 0; i < Data.workers.Length; i++)
                    {
                        workersData[i] = Data.workers[i];
                    }
                }
                Data.workers = workersData;
            }

            if (Workers.Length < capacity)
            {
                Character[] workers = new Character[capacity];
                if (Workers != null)
                {
                    for (int i = 0; i < Workers.Length; i++)
                    {
                        workers[i] = Workers[i];
                    }
                }
                Workers = workers;
            }
        }
        #region --- ROOM SLOTS --------------------------------------------------------------------------------------
        #region --- SECTOR SLOTS ------------------------------------------------------------------------------------
        #region --- GETTERS -----------------------------------------------------------------------------------------
        /// <summary>
        /// Returns the Sector that was assigned to a given position of the grid.
        /// </summary>
        /// <returns>The Sector that was assigned to the given position of the grid</returns>
        /// <param name="x">The x coordinate where the sector is placed at the grid</param>
        /// <param name="y">The y coordinate where the sector is placed at the grid</param>
        public Sector GetSector(int x, int y)
        {
            // Out-of-range coordinates return null rather than throwing.
            if (x < 0)
            {
                return null;
            }
            if (y < 0)
            {
                return null;
            }
            if (x >= _sectors.GetLength(0))
            {
                return null;
            }
            if (y >= _sectors.GetLength(1))
            {
                return null;
            }

            return _sectors[x, y];
        }

        /// <summary>
        /// Returns the position in the grid of the given Sector
        /// </summary>
        /// <returns>The Vector2 position of the Sector informed as parameter</returns>
        /// <param name="s">Sector to return the position from</param>
        public Vector2 GetSectorPositionInGrid(Sector s)
        {
            // Matches by reference, scanning column by column. Returns (-1, -1) when the sector is
            // not in the grid.
            for (int x = 0; x < _sectors.GetLength(0); x++)
            {
                for (int y = 0; y < _sectors.GetLength(1); y++)
                {
                    if (_sectors[x, y] == s)
                    {
                        return new Vector2(x, y);
                    }
                }
            }
            return Vector2.one * -1;
        }
        #endregion

        #region --- ASSIGNMENTS -------------------------------------------------------------------------------------
        /// <summary>
        /// Assigns a given sector to a given position in the grid
        /// </summary>
        /// <returns><c>true</c>, if sector was assigned, <c>false</c> otherwise.</returns>
        /// <param name="x">The x coordinate of the grid where the sector will be assigned</param>
        /// <param name="y">The y coordinate of the grid where the sector will be assigned</param>
        /// <param name="sector">The sector which will be assigned to the grid</param>
        public bool AssignSector(int x, int y, Sector sector)
        {
            if (x < 0)
            {
                return false;
            }
            if (y < 0)
            {
                return false;
            }
            if (x >= _sectors.GetLength(0))
            {
                return false;
            }
            if (y >= _sectors.GetLength(1))
            {
                return false;
            }

            // Replaces any sector already at this cell.
            _sectors[x, y] = sector;

            return true;
        }

        /// <summary>
        /// Frees a given position of the grid from a sector
        /// </summary>
        /// <returns><c>true</c>, if sector was freed, <c>false</c> otherwise.</returns>
        /// <param name="x">The x coordinate of the grid where the sector will be freed</param>
        /// <param name="y">The y coordinate of the grid where the sector will be freed</param>
        public bool FreeSector(int x, int y)
        {
            if (x < 0)
            {
                return false;
            }
            if (y < 0)
            {
                return false;
            }
            if (x >= _sectors.GetLength(0))
            {
                return false;
            }
            if (y >= _sectors.GetLength(1))
            {
                return false;
            }

            _sectors[x, y] = null;

            return true;
        }
        #endregion
        #endregion
        
        #region --- BUILDING SLOTS ------------------------------------------------------------------------------------
        #region --- SETTERS/GETTERS
        /// <summary>
        /// Sets the current building instance of this room with a new template. If the size changed, make sure to use the Resize method after this; 
        /// This might happen if there was an upgrade for this building and now the building occupies more space in the room's grid.
        /// </summary>
        /// <param name="template">Template.</param>
        public void SetBuildingTemplate(BuildingStaticModel template)
        {
            // A new empty dynamic model is used, so the previous building's dynamic data does not
            // carry over.
            BuildingDynamicModel buildingDM = new BuildingDynamicModel();
            Building = new Building(template, buildingDM);
            // Resize runs here, so the sectors and the improvements grid already match the new
            // Width and Height.
            Resize();
        }
        #endregion
        #endregion
        
        #region --- MAIN IMPROVEMENT SLOTS ------------------------------------------------------------------------------
        /// <summary>
        /// Registers the main improvement for this room. Returns false if the improvement is not a main improvement for this type of room.
        /// </summary>
        /// <returns><c>true</c>, if main improvement was set, <c>false</c> otherwise.</returns>
        /// <param name="improvement">Improvement.</param>
        public bool SetMainImprovement(RoomImprovement improvement)
        {
            // Only the template's main_improvement id is accepted.
            if (improvement.Template.id != Template.main_improvement)
            {
                return false;
            }

            MainImprovement = improvement;
            // The model and the saved data are kept in step.
            Data.main_improvement = improvement.Id;

            return true;
        }

        #endregion
        #region --- SECTOR SLOTS -------------------------------------------------------------------------------------
        #region --- SECTOR SLOTS / METHODS ---------------------------------------------------------------------------
        /// <summary>
        /// Existing sectors are reused and their four connections overwritten; missing ones are
        /// created. Outer columns get doors, the top and bottom rows get walls, and inner edges
        /// stay open. Example: in a 2x1 room, (0,0) has a left door and an open right side, (1,0)
        /// the reverse, and both have walls above and below.
        /// </summary>
        public virtual void SetupDefaultSectors()
        {
            for (int i = 0; i < Width; i++)
            {
                for (int j = 0; j < Height; j++)
                {
                    // Every connection id derives from this string plus a side suffix, so its
                    // exact format, including the space before j, is part of each id.
                    string connId = Id + "_" + i + "_ " + j;
                    Sector sect = _sectors[i, j];

                    if (sect == null)
                    {
                        sect = new Sector(connId, i, j);
                    }

                    //LEFT
                    if (i == 0)
                    {
                        sect.SetConnection(Connection.EPosition.Left, new DoorConnection(connId + "_left_door", Connection.EPosition.Left));
                    }
                    else
                    {
                        sect.SetConnection(Connection.EPosition.Left, new OpenConnection(connId + "_left_open", Connection.EPosition.Left));
                    }

                    //TOP
                    if (j == Height - 1)
                    {
                        sect.SetConnection(Connection.EPosition.Top, new WallConnection(connId + "_top_wall", Connection.EPosition.Top));
                    }
                    else
                    {
                        sect.SetConnection(Connection.EPosition.Top, new OpenConnection(connId + "_top_open", Connection.EPosition.Top));
                    }

                    //RIGHT
                    if (i == Width - 1)
                    {
                        sect.SetConnection(Connection.EPosition.Right, new DoorConnection(connId + "_right_door", Connection.EPosition.Right));
                    }
                    else
                    {
                        sect.SetConnection(Connection.EPosition.Right, new OpenConnection(connId + "_right_open", Connection.EPosition.Right));
                    }

                    //BOTTOM
                    if (j == 0)
                    {
                        sect.SetConnection(Connection.EPosition.Bottom, new WallConnection(connId + "_bottom_wall", Connection.EPosition.Bottom));
                    }
                    else
                    {
                        sect.SetConnection(Connection.EPosition.Bottom, new OpenConnection(connId + "_bottom_open", Connection.EPosition.Bottom));
                    }
                    _sectors[i, j] = sect;
                }
            }
        }
        #endregion
        #endregion
        #region --- PLAYER SLOTS -------------------------------------------------------------------------------------
        #region --- PLAYER SLOTS / GETTERS ---------------------------------------------------------------------------
        public int CharactersCount
        {
            get
            {
                return Characters.Count;
            }
        }

        public int CharactersSlotsCount
        {
            get
            {
                // Derived from the template at Data.level, not from array lengths. Fighters can be
                // longer because of the Width minimum.
                return WorkerSlotsCount + FighterSlotsCount;
            }
        }

        /// <summary>
        /// Number of slot to assign workers based on the level of the room
        /// </summary>
        public int WorkerSlotsCount
        {
            get{
                return GetWorkerSlotsCount(Data.level);
            }
        }

        public int GetWorkerSlotsCount(int level)
        {
            // Out-of-range levels use the nearest entry.
            level = level.Clamp(0, Template.worker_slots.Length - 1);
            return Template.worker_slots[level];
        }

        /// <summary>
        /// Returns an empty string for an index outside Data.workers. An empty slot inside it
        /// returns null.
        /// </summary>
        public string GetWorkerId(int slotIndex)
        {
            if (slotIndex < 0)
            {
                return string.Empty;
            }
            if (slotIndex >= Data.workers.Length)
            {
                return string.Empty;
            }
            return Data.workers[slotIndex];
        }

        public Character GetWorker(int slotIndex)
        {
            if (slotIndex < 0)
            {
                return null;
            }
            if (slotIndex >= Workers.Length)
            {
                return null;
            }
            return Workers[slotIndex];
        }
        #endregion

        #region --- PLAYER SLOTS / ASSIGNMENTS ---
        /// <summary>
        /// An out-of-range index returns false. The slot is overwritten without unassigning any
        /// previous occupant.
        /// </summary>
        public bool AssignWorker(Character worker, int slotIndex)
        {
            if (slotIndex < 0)
            {
                return false;
            }
            if (slotIndex >= Workers.Length)
            {
                return false;
            }

            Workers[slotIndex] = worker;

            //Assigning the worker to this room as well
            if (!Characters.Contains(worker))
            {
                // A character already in Characters, for example as a fighter here, is not
                // detached again. A new one is first released from its previous room's worker
                // slots, then bound to this room. The worker must not be null.
                Characters.Add(worker);
                if (worker.AssignedRoom != null)
                {
                    worker.AssignedRoom.UnassignWorker(worker);
                }
                worker.SetAssignedRoom(this);
            }

            return true;
        }

        /// <summary>
        /// Removes the worker from the slot, and shifts all the slots to the left, so no empty slots between workers.
        /// </summary>
        /// <returns><c>true</c>, if worker was unassigned, <c>false</c> otherwise.</returns>
        /// <param name="slotIndex">Slot index.</param>
        public bool UnassignWorker(int slotIndex)
        {
            if (slotIndex < 0)
            {
                return false;
            }
            if (slotIndex >= Workers.Length)
            {
                return false;
            }

            Character workerToRemove = Workers[slotIndex];
            if (workerToRemove == null)
            {
                return false;
            }
            // Clearing the character's room comes first. The shift below keeps occupied slots
            // packed at the start, which WorkersCount relies on.
            workerToRemove.SetAssignedRoom(null);

            Characters.Remove(workerToRemove);

            // Example: removing slot 1 of [a, b, c, null] leaves [a, c, null, null].
            for (int i = slotIndex; i < Workers.Length - 1; i++)
            {
                Workers[i] = Workers[i + 1];
            }

            Workers[Workers.Length - 1] = null;

            return true;
        }

        /// <summary>
        /// Removes the specified worker from the slot, and shifts all the slots to the left, so no empty slots between workers.
        /// </summary>
        /// <returns><c>true</c>, if worker was unassigned, <c>false</c> otherwise.</returns>
        /// <param name="worker">the worker to remove</param>
        public bool UnassignWorker(Character worker)
        {
            // An absent worker gives index -1, so this returns false.
            int slotIndex = Array.IndexOf(Workers, worker);
            return UnassignWorker(slotIndex);
        }
        #endregion
        #endregion
        #region --- FIGHTER SLOTS -------------------------------------------------------------------------------------
        #region --- FIGHTER SLOTS / GETTERS ---------------------------------------------------------------------------        
        /// <summary>
        /// Counts up to the first empty slot, so it assumes slots are packed: [a, null, b] counts
        /// 1.
        /// </summary>
        public int WorkersCount
        {
            get
            {
                for (int i = 0; i < Workers.Length; i++)
                {
                    if (Workers[i] == null)
                    {
                        return i;
                    }
                }
                return Workers.Length;
            }
        }
        //===========================================================
        /// <summary>
        /// Number of slot to assign fighters based on the level of the room
        /// </summary>
        public int FighterSlotsCount
        {
            get{
                return GetFighterSlotsCount(Data.level);
            }
        }

        /// <summary>
        /// Out-of-range levels use the nearest entry.
        /// </summary>
        public int GetFighterSlotsCount(int level)
        {
            level = level.Clamp(0, Template.fighter_slots.Length - 1);
            return Template.fighter_slots[level];
        }

        /// <summary>
        /// Returns an empty string outside Data.fighters. Empty slots inside it return null.
        /// </summary>
        public string GetFighterId(int slotIndex)
        {
            if (slotIndex < 0)
            {
                return string.Empty;
            }
            if (slotIndex >= Data.fighters.Length)
            {
                return string.Empty;
            }
            return Data.fighters[slotIndex];
        }

        public Character GetFighter(int slotIndex)
        {
            if (slotIndex < 0)
            {
                return null;
            }
            if (slotIndex >= Fighters.Length)
            {
                return null;
            }
            return Fighters[slotIndex];
        }
        #endregion

        #region --- FIGHTER SLOTS / ASSIGNEMNTS ---------------------------------------------------------------------------
        public bool AssignFighter(Character fighter, int slotIndex)
        {
            if (slotIndex < 0)
            {
                return false;
            }
            if (slotIndex >= Fighters.Length)
            {
                return false;
            }

            // Overwrites the slot without unassigning its previous fighter.
            Fighters[slotIndex] = fighter;
            //Assigning the fighter to this room as well

            if (!Characters.Contains(fighter))
            {
                // Same rule as AssignWorker: a character already in Characters is left as is.
                // Otherwise it leaves its previous room's fighter slots first. The fighter must
                // not be null.
                Characters.Add(fighter);
                if (fighter.AssignedRoom != null)
                {
                    fighter.AssignedRoom.UnassignFighter(fighter);
                }
                fighter.SetAssignedRoom(this);
            }

            return true;
        }

        public bool ReplaceFighter(Character fighter, int slotIndex)
        {
            if (slotIndex < 0)
            {
                return false;
            }
            if (slotIndex >= Fighters.Length)
            {
                return false;
            }

            // Replacing keeps the replaced fighter's position in Characters. When the slot was
            // empty, the new fighter is appended instead.
            Character replacedFighter = Fighters[slotIndex];
            int replacedCharacterIndex = -1;
            if (replacedFighter != null)
            {
                replacedCharacterIndex = Characters.IndexOf(replacedFighter);
                replacedFighter.SetAssignedRoom(null);
            }

            Fighters[slotIndex] = fighter;

            // A fighter coming from another room is released there first. One already assigned to
            // this room is not.
            if (fighter.AssignedRoom != this)
            {
                if (fighter.AssignedRoom != null)
                {
                    fighter.AssignedRoom.UnassignFighter(fighter);
                }
            }
            fighter.SetAssignedRoom(this);

            if (replacedCharacterIndex >= 0)
            {
                Characters[replacedCharacterIndex] = fighter;
            }
            else
            {
                Characters.Add(fighter);
            }

            return true;
        }

        public bool UnassignFighter(int slotIndex)
        {
            if (slotIndex < 0)
            {
                return false;
            }
            if (slotIndex >= Fighters.Length)
            {
                return false;
            }

            // Same packing rule as UnassignWorker; FightersCount relies on it.
            Character fighterToRemove = Fighters[slotIndex];
            if (fighterToRemove == null)
            {
                return false;
            }
            fighterToRemove.SetAssignedRoom(null);

            Characters.Remove(fighterToRemove);

            for (int i = slotIndex; i < Fighters.Length - 1; i++)
            {
                Fighters[i] = Fighters[i + 1];
            }

            Fighters[Fighters.Length - 1] = null;

            return true;
        }

        public bool UnassignFighter(Character fighter)
        {
            // Matches by reference, while GetFighterIndex matches by Id. An absent fighter gives
            // -1, so this returns false.
            int slotIndex = Array.IndexOf(Fighters, fighter);
            return UnassignFighter(slotIndex);
        }

        public int GetFighterIndex(Character fighter)
        {
            for (int i = 0; i < Fighters.Length; i++)
            {
                if (Fighters[i] == null)
                {
                    continue;
                }
                // Compares ids, so a different instance with the same id is found. fighter must be
                // non-null.
                if (Fighters[i].Id.Equals(fighter.Id))
                {
                    return i;
                }
            }
            return -1;
        }

        public int FightersCount
        {
            get
            {
                // Same packed-slot assumption as WorkersCount.
                for (int i = 0; i < Fighters.Length; i++)
                {
                    if (Fighters[i] == null)
                    {
                        return i;
                    }
                }
                return Fighters.Length;
            }
        }
        #endregion
        #endregion
        #region --- IMPROVEMENT  SLOTS -------------------------------------------------------------------------------------
        #region --- IMPROVEMENT  SLOTS / GETTERS ---------------------------------------------------------------------------
        /// <summary>
        /// The index normally comes from the template lookup, so -1 for an unknown template returns
        /// false.
        /// </summary>
        public bool RegisterImprovement(RoomImprovement improvement, int index)
        {
            if (index < 0)
            {
                return false;
            }
            if (index >= Improvements.Length)
            {
                return false;
            }

            Improvements[index] = improvement;

            return true;
        }

        public int IndexOfImprovement(string improvementTemplateId)
        {
            // First match wins. Requires Template.improvements to be non-null. The returned index
            // is also the slot in Improvements and Data.improvements.
            for (int i = 0; i < Template.improvements.Length; i++)
            {
                if (Template.improvements[i] == improvementTemplateId)
                {
                    return i;
                }
            }
            return -1;
        }

        public int RegisterAvailableImprovement(RoomImprovement improvement)
        {
            // Improvements not listed in the template are rejected with -1.
            int index = IndexOfImprovement(improvement.Template.id);
            if (index < 0)
            {
                return -1;
            }

            Improvements[index] = improvement;

            return index;
        }

        public string GetImprovementId(int index)
        {
            if (index < 0)
            {
                return string.Empty;
            }
            if (index >= Data.improvements.Length)
            {
                return string.Empty;
            }
            if (Data.improvements == null)
            {
                return string.Empty;
            }

            return Data.improvements[index];
        }

        public RoomImprovement GetImprovement(int index)
        {
            if (index < 0)
            {
                return null;
            }
            if (index >= Improvements.Length)
            {
                return null;
            }
            return Improvements[index];
        }

        public bool HasImprovement(RoomImprovement improvement)
        {
            for (int i = 0; i < Improvements.Length; i++)
            {
                if (Improvements[i] != null)
                {
                    // Compares by Id, so an instance with an equal id counts as present.
                    if (Improvements[i].Id == improvement.Id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public int GetImprovementIndex(RoomImprovement improvement)
        {
            for (int i = 0; i < Template.improvements.Length; i++)
            {
                if (Template.improvements[i] == improvement.Template.id)
                {
                    return i;
                }
            }
            return -1;
        }

        public int GetImprovementIndexByTemplateId(string templateId)
        {
            for (int i = 0; i < Template.improvements.Length; i++)
            {
                if (Template.improvements[i] == templateId)
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion
        #region --- IMPROVEMENT  SLOTS / PLACEMENT  ---------------------------------------------------------------------------
        public bool PlaceImprovement(RoomImprovement improvement)
        {
            return PlaceImprovement(improvement, improvement.X, improvement.Y);
        }

        public bool PlaceImprovement(RoomImprovement improvement, int x, int y)
        {
            // A missing id is only logged, and placement continues.
            if (string.IsNullOrEmpty(improvement.Id))
            {
                Debug.LogError("Placing an improvement with no id in room " + Id);
            }

            int improvementIndex = GetImprovementIndexByTemplateId(improvement.Template.id);

            // Registration happens before the grid checks, so an improvement can end up in
            // Improvements even when this method returns false for its position.
            if (!RegisterImprovement(improvement, improvementIndex))
            {
                return false;
            }

            // Only built improvements occupy a grid cell; others are only registered.
            if (improvement.Type == RoomImprovement.EType.Built)
            {

                if (!IsPositionValid(x, y))
                {
                    return false;
                }

                if (!IsImprovementPositionAvailable(x, y))
                {
                    // An occupied cell is accepted only when it already holds an improvement with
                    // the same id, so an improvement can be placed again at its own cell.
                    if (ImprovementsGrid[x, y].Id != improvement.Id)
                    {
                        return false;
                    }
                }

                ImprovementsGrid[x, y] = improvement;

                // RemoveImprovement(improvement) later relies on the position stored here.
                improvement.X = x;
                improvement.Y = y;
            }

            return true;


        }

        public RoomImprovement RemoveImprovement(int x, int y)
        {
            // No bounds check. The entry in Improvements is kept.
            RoomImprovement removedImprovement = ImprovementsGrid[x, y];
            ImprovementsGrid[x, y] = null;
            return removedImprovement;
        }

        public RoomImprovement RemoveImprovement(RoomImprovement improvement)
        {
            if (!HasImprovement(improvement))
            {
                return null;
            }

            // Uses the improvement's stored X and Y. Returns null when the improvement is not
            // registered.
            return RemoveImprovement(improvement.X, improvement.Y);
        }

        /// <summary>
        /// Checks if an improvement position in the improvements grid is free
        /// </summary>
        /// <returns><c>true</c>, if position was validated, <c>false</c> otherwise.</returns>
        /// <param name="x">The x coordinate of the grid.</param>
        /// <param name="y">The y coordinate of the grid.</param>
        public bool IsImprovementPositionAvailable(int x, int y)
        {
            if (!IsPositionValid(x, y))
            {
                return false;
            }

            if (ImprovementsGrid[x, y] != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if a given position exists in the improvements grid
        /// </summary>
        /// <returns><c>true</c>, if position is valid, <c>false</c> otherwise.</returns>
        /// <param name="x">The x coordinate of the grid.</param>
        /// <param name="y">The y coordinate of the grid.</param>
        public bool IsPositionValid(int x, int y)
        {
            // ImprovementsGrid stays null until Resize or Populate sets it, so every position is
            // invalid before that.
            if (ImprovementsGrid == null)
            {
                return false;
            }
            if (x < 0 || x >= ImprovementsGrid.GetLength(0))
            {
                return false;
            }
            if (y < 0 || y >= ImprovementsGrid.GetLength(1))
            {
                return false;
            }

            return true;
        }
        #endregion
        #endregion

        public float GetDoorHealthByLevel(int level)
        {
            // Negative levels log an error and give 0. Levels above the array use the last entry:
            // [100, 150, 200] at level 5 gives 200.
            if (level < 0)
            {
                Debug.LogError("Wrong level value for this method! Returning zero health!");
                return 0;
            }
            if (level >= Template.doors_health.Length)
            {
                level = Template.doors_health.Length - 1;
            }
            return Template.doors_health[level];
        }

        /// <summary>
        /// Returns the required building level to open an available space in the warehouse (fighters slots).
        /// </summary>
        /// <returns>The level required.</returns>
        /// <param name="slotIndex">The index of the slot to check.</param>
        public int GetLevelRequiredForFighterSlot(int slotIndex)
        {
            // Returns the first level whose slot count exceeds slotIndex. Example: with
            // fighter_slots [1, 2, 4], slot 2 gives level 2. A slot no level reaches gives 0, the
            // same as a slot open from level 0. This assumes counts do not decrease from level to
            // level.
            for (int i = 0; i < Template.fighter_slots.Length; i++)
            {
                int fightersSlots = Template.fighter_slots[i];

                if (slotIndex < fightersSlots)
                {
                    //Status is closed
                    return i;
                }
            }

            //Status is open
            return 0;
        }

        /// <summary>
        /// Returns the required building level to open an available space in the warehouse (workers slots).
        /// </summary>
        /// <returns>The level required.</returns>
        /// <param name="slotIndex">The index of the slot to check.</param>
        public int GetLevelRequiredForWorkerSlot(int slotIndex)
        {
            // Same rule for workers.
            for (int i = 0; i < Template.worker_slots.Length; i++)
            {
                int workerSlots = Template.worker_slots[i];

                if (slotIndex < workerSlots)
                {
                    //Status is closed
                    return i;
                }
            }

            //Status is open
            return 0;
        }

        public RoomImprovement GetImprovement(string templateId)
        {
            // Returns the first non-null entry with that template id, or null.
            foreach (RoomImprovement improvement in Improvements)
            {
                if (improvement == null)
                {
                    continue;
                }

                if (improvement.Template.id == templateId)
                {
                    return improvement;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the improvement installed (i.e., built) in the Sector (x,y).
        /// </summary>
        /// <param name="x">The x position.</param>
        /// <param name="y">The y position.</param>
        public RoomImprovement GetImprovement(int x, int y)
        {
            // Bounds-checked, but ImprovementsGrid must already exist.
            if (x < 0 || x >= ImprovementsGrid.GetLength(0))
            {
                return null;
            }
            if (y < 0 || y >= ImprovementsGrid.GetLength(1))
            {
                return null;
            }
            return ImprovementsGrid[x, y];
        }

        public Vector2 ReturnMiddleSectorCoordsInGrid()
        {
            Vector2 ret = new Vector2();
            // Integer division: X 3 with Width 2 or 3 gives 4, and Height 1 adds nothing to Y.
            ret.x = X + Width / 2;
            ret.y = Y + Height / 2;

            return ret;
        }
        public bool IsCoordinateInsideRoom(float x, float y)
        {
            if (x < X){
                return false;
            }
            if(x>X+Width){
                return false;
            }
            if(y<Y){
                return false;
            }
            if(y>=Y+Height){
                return false;
            }
            return true;
        }
        public override string ToString()
        {
            // The output uses single quotes, so it suits logs and is not valid JSON.
            string ret = string.Empty;
            ret += "{ 'id': '" + Id + "',\n";
            ret += "'template': '" + Template.id + "',\n";
            ret += "'building_id': '" + Data.building_id + "',\n";
            ret += "'width': " + Width + ",\n";
            ret += "'height': " + Height + "\n}";

            return ret;
        }

        



        #endregion
    }
}
