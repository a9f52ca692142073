/*
 * Runs the client side of every room operation in a base camp: creating and upgrading rooms,
 * finishing builds, producing and collecting resources, assigning workers and fighters, and
 * placing and upgrading room improvements. Most mutating methods follow one order: call Update to
 * bring timers to the current server time, apply the change locally through BuildingsController
 * and UserController, then enqueue a server call on _operationsQueue with a success and a failure
 * callback. Success callbacks resolve warehouse references, refresh views and publish events on
 * the message bus. Failure callbacks publish a failure event and call OnSyncerror. Initialize must
 * run before any method that enqueues a call.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using System;
using System.Collections.Generic;
using Zaltanix.Game;
using Zaltanix.Kernel;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using zaltanix.buildings;
using zaltanix.characters;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.rooms;
using zaltanix.ui;
using Zaltanix.Zombies.Calls.RoomService.Calls;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms.Events;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Character = Zaltanix.Zombies.Model.Characters.Character;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;

namespace Zaltanix.Zombies.Systems.Rooms
{
    
    /// <summary>
    /// Registered with Zenject as IInitializable, so Initialize runs once after all [Inject] fields
    /// below have been filled.
    /// </summary>
    public class RoomSystem : Zenject.IInitializable
    {
        /// <summary>
        /// Every field in this block is filled by Zenject field injection before Initialize. The
        /// ones with an Id take the instance bound under that name.
        /// </summary>
        [Inject] private GameStaticModel _gameStaticModel;
        /// <summary>
        /// The session's dynamic model for the local player. Create writes the new building and
        /// room data into it, and CalculateBuildPremiumCost reads room data back from it, so a room
        /// must be recorded here before its premium cost can be computed.
        /// </summary>
        [Inject (Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private RoomController _roomController;
        /// <summary>
        /// The main lookup for rooms by id. Most public methods start with a Find here and return
        /// false, 0, -1 or null when the id is unknown; a few methods use the result without a
        /// check.
        /// </summary>
        [Inject] private IWarehouse<RoomModel> _roomsWarehouse;
        [Inject] private DiContainer _zenject;
        [Inject] private ServerTimeController _serverTime;
        
        [Inject] private BuildingSystem _buildingSystem;
        [Inject] private IWarehouse<Building> _buildingWarehouse;
        /// <summary>
        /// Every success and failure callback publishes its event on this bus. Nothing in this
        /// class subscribes to it.
        /// </summary>
        [Inject] private IMessageBusGlobalSubscriber _messageBus;
        [Inject] private BuildingsController _buildingsController;
        [Inject] private UserController _userController;
        
        /// <summary>
        /// Holds characters under the core model type. The assignment methods cast each entry to
        /// the zombies Character type and skip any entry that is not one.
        /// </summary>
        [Inject] private IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
        /// <summary>
        /// Improvements are registered here as soon as a placeholder is made, before any server
        /// call, so an improvement id found here may belong to an improvement that is not yet
        /// placed in a room.
        /// </summary>
        [Inject] private IWarehouse<RoomImprovement> _roomImprovementsWarehouse;
        [Inject] private BaseCampController _baseCampController;
        [Inject] private CallFactory _callFactory;
        [Inject] private RoomImprovementsController _roomImprovementsController;
        [Inject] private RoomImprovement.Factory _roomImprovementFactory;
        [Inject] private RoomModel.Factory _roomFactory;
        [Inject] private RoomModel.CopyFactory _roomCopyFactory;
        [Inject] private MenuProvider _menuProvider;
        /// <summary>
        /// Every room and main improvement created in this class is given this faction.
        /// </summary>
        [Inject(Id = "player")] Faction _playerFaction;
        [Inject] private UIController _uiController;
        [Inject] private ItemSystem _itemSystem;

        /// <summary>
        /// Serialises server calls. Each enqueued call has a success and a failure callback. The
        /// queue is created in Initialize, so it is null until then.
        /// </summary>
        private ServerCallsQueue<CallRoomsBase> _operationsQueue;

        /// <summary>
        /// Public id-to-room map read by GetRoomById. Other methods look rooms up in
        /// _roomsWarehouse, and nothing in this class adds entries here.
        /// </summary>
        public Dictionary<string, RoomModel> rooms = new Dictionary<string, RoomModel>();

        public RoomSystem()
        {
        }

        /// <summary>
        /// Sets up the two pieces of state the other methods rely on: the call queue and the main
        /// building id.
        /// </summary>
        public void Initialize()
        {
            _operationsQueue = new ServerCallsQueue<CallRoomsBase>(_uiController);
            // The main building id is built from the user id, so user "u42" gives
            // "MAIN_BUILDING-u42". GenerateRoomId, CanUpgrade and
            // CalculateRoomsToBuildUntilCurrentMax all compare against or look up this id.
            _buildingsController.main_building_id = "MAIN_BUILDING-" + _userController.View.Model.Id;
        }
        
        public BuildingStaticModel GetBuildingStaticModelByRoomTemplate(RoomStaticModel roomTemplate)
        {
            // Rooms do not store their building template directly; it is reached through the room
            // template's building_static_id.
            return _gameStaticModel.GetBuilding(roomTemplate.building_static_id);
        }
        
        /// <summary>
        /// Returns null rather than throwing for an id that is not in the rooms map.
        /// </summary>
        public RoomModel GetRoomById(string id)
        {
            if (rooms.ContainsKey(id))
            {
                return rooms[id];
            }

            return null;
        }
        
        /// <summary>
        /// Timers are advanced before resources are recomputed, so production is calculated at the
        /// current server time. Nearly every mutating method calls this first.
        /// </summary>
        public void Update()
        {
            UpdateTime();
            _buildingSystem.UpdateResources();
        }
        
        public void UpdateTime()
        {
            // The timestamp is read once so the room and building controllers advance to the same
            // instant.
            var serverTimestamp = _serverTime.GetServerTimestamp();
            _roomController.UpdateTime(serverTimestamp);
            _buildingsController.UpdateTime(serverTimestamp);
        }
        
        public RoomModel CreateRoomPlaceholder(RoomStaticModel template, Vector2 position)
        {
            // The float coordinates are truncated toward zero by the int cast, so (3.7, -1.2)
            // becomes (3, -1).
            return CreateRoomPlaceholder(template, (int) position.x, (int) position.y);
        }
        
        /// <summary>
        /// Builds a room model for preview only. It is not registered in the room warehouse, no
        /// server call is made and no resources are spent. It starts at level -1, the same starting
        /// level Create uses.
        /// </summary>
        public RoomModel CreateRoomPlaceholder(RoomStaticModel template, int x, int y)
        {
            var roomData = new RoomDynamicModel
            {
                id = GenerateRoomId(template.id),
                templateId = template.id,
                x = x,
                y = y,
                level = -1
            };

            var buildingData = _buildingsController.GetTemplate(template.building_static_id);
            var room = _roomFactory.Create(template, roomData);
            room.Faction = _playerFaction;
            room.SetBuildingTemplate(buildingData);

            // Only templates that name a main improvement get one. It is centred in the room: for
            // width 5 and height 4, X = floor(2.5) = 2 and Y = floor(2) = 2.
            if (!string.IsNullOrEmpty(room.Template.main_improvement))
            {
                // CreateImprovementPlaceholder returns null if the improvement template is missing
                // or the player cannot afford its first-level cost. In that case the whole room
                // placeholder is null.
                var mainImprovement = CreateImprovementPlaceholder(room.Id, room.Template.main_improvement);

                if (mainImprovement == null) return null;

                mainImprovement.X = Mathf.FloorToInt(room.Width / 2f);
                mainImprovement.Y = Mathf.FloorToInt(room.Height / 2f);
                // Two crate templates get no orientation; every other main improvement faces left.
                var orientation = room.Template.main_improvement.Equals("materialCrate") ||
                                  room.Template.main_improvement.Equals("fakeCrate")
                                      ? RoomImprovement.EOrientation.None
                                      : RoomImprovement.EOrientation.Left;
                mainImprovement.Orientation = orientation;
                mainImprovement.Index = 0;
                mainImprovement.RoomId = room.Id;
                // The main improvement takes the room's id as its own. The warehouse entry made
                // inside CreateImprovementPlaceholder stays keyed by the id generated there.
                mainImprovement.Id = roomData.id;
                mainImprovement.Faction = _playerFaction;

                // The improvement is placed first and then marked as the room's main improvement.
                room.PlaceImprovement(mainImprovement);
                room.SetMainImprovement(mainImprovement);
            }

            return room;
        } // == CreateRoomPlaceholder() ==
        
        /// <summary>
        /// Returns false for a null or empty id, a negative level or an unknown template, and
        /// otherwise defers to the template overload.
        /// </summary>
        public bool CanBuild(string roomTemplateId, int level)
        {
            if (string.IsNullOrEmpty(roomTemplateId))
                return false;
            
            if (level < 0)
                return false;

            var template = _gameStaticModel.GetRoom(roomTemplateId);
            if (template == null)
                return false;

            return CanBuild(template, level);
        }

        /// <summary>
        /// A room can be built only if its building passes both the level check and the quantity
        /// check in the buildings controller.
        /// </summary>
        public bool CanBuild(RoomStaticModel roomTemplate, int level)
        {
            if (roomTemplate == null)
                return false;

            if (level < 0)
                return false;

            if (_buildingsController == null)
                return false;

            var canBeBuiltByLevel = _buildingsController.CanBeBuiltByLevel(roomTemplate.building_static_id, level);
            var canBeBuiltByQuantity = _buildingsController.CanBeBuiltByQuantity(roomTemplate.building_static_id);
            
            return canBeBuiltByLevel && canBeBuiltByQuantity;
        }

        /// <summary>
        /// Returns how many more rooms of this template the current main building level still
        /// allows. With max_per_main_building_level = [1, 2, 4], main level 5 and 3 already
        /// created, the level is clamped to index 2, the maximum is 4, and the result is 1. With 6
        /// created, Mathf.Max makes the result 0 rather than -2.
        /// </summary>
        public int CalculateRoomsToBuildUntilCurrentMax(RoomStaticModel roomTemplate)
        {
            if (_buildingsController == null)
                return 0;
            
            // Both the count and the building template are looked up with the room template's id,
            // not its building_static_id.
            var created = _buildingsController.QuantityOf(roomTemplate.id);
            var buildingTemplate = _buildingsController.GetTemplate(roomTemplate.id);
            if (buildingTemplate == null)
                return 0;
            
            var mainBuilding = _buildingWarehouse.Find(_buildingsController.main_building_id);
            if (mainBuilding == null)
                return 0;

            // Clamping keeps the main building level inside the table. This needs
            // max_per_main_building_level to have at least one entry.
            var mainBuildingLevel = Mathf.Clamp(mainBuilding.Level, 0, buildingTemplate.max_per_main_building_level.Length - 1);

            var maxCreated = buildingTemplate.max_per_main_building_level[mainBuildingLevel];
            var remaining = Mathf.Max(0, maxCreated - created);
            return remaining;
        }
        
        /// <summary>
        /// An upgrade is allowed only if the room exists, has a building that is not currently
        /// under construction, is below its max level, and the main building meets the requirement
        /// for the next building level. For example, if the building is at level 2, level 3 needs
        /// main level 4, and the main building is at 3, the result is false.
        /// </summary>
        public bool CanUpgrade(string roomId)
        {
            var roomModel = _roomsWarehouse.Find(roomId);
            
            if (_buildingsController == null)
                return false;

            if (roomModel == null)
                return false;
            
            if (roomModel.Building == null)
                return false;
            
            if (roomModel.Building.IsBuilding)
                return false;
            
            if (roomModel.Level >= roomModel.MaxLevel)
                return false;

            // The main building's level is read from the buildings controller's data, not from the
            // building warehouse.
            var mainBuildingData = _buildingsController.GetData(_buildingsController.main_building_id);
            if (mainBuildingData == null)
                return false;
            
            var requirement = roomModel.Building.GetMainBuildingRequirement(roomModel.Building.Level + 1);
            if (mainBuildingData.level < requirement)
                return false;

            return true;
        }

        /// <summary>
        /// An unknown room counts as not maxed. The check uses the building's level, not the room's
        /// Level.
        /// </summary>
        public bool HasReachedMaxLevel(string roomId)
        {
            var model = _roomsWarehouse.Find(roomId);
            if (model == null)
                return false;
            
            if (model.Building.Level < model.MaxLevel)
                return false;

            return true;
        }
        
        /// <summary>
        /// An unknown room counts as not building.
        /// </summary>
        public bool IsBuilding(string roomId)
        {
            var roomModel = _roomsWarehouse.Find(roomId);
            if (roomModel == null)
                return false;

            return roomModel.Building.IsBuilding;
        }
        
        /// <summary>
        /// Creates a real room at (x, y). It creates the building through the buildings controller,
        /// spends resources and a worker, makes the main and initial improvements, enqueues
        /// CallCreate, then records the building and room in the dynamic model and the warehouses.
        /// Returns null if the building or any improvement cannot be created.
        /// </summary>
        public RoomModel Create(int x, int y, string templateId, RoomImprovement mainImprovement = null, bool spendResources = true)
        {
            // Brings timers up to date so the call's Time and any cost checks use the current
            // server time.
            Update();

            var roomId = GenerateRoomId(templateId);

            // templateId must name a known room template. Its building_static_id selects the
            // building template.
            var roomTemplate = _gameStaticModel.GetRoom(templateId);
            var buildingData = _gameStaticModel.GetBuilding(roomTemplate.building_static_id);
            var roomData = new RoomDynamicModel
            {
                id = roomId,
                templateId = roomTemplate.id,
                x = x,
                y = y,
                level = -1
            };
            // BuildingSystem supplies a fresh building id derived from the building template id.
            var buildingId = _buildingSystem.GetNewBuildingId(buildingData.id);
            
            // The buildings controller creates the building data and passes spendResources
            // through. On failure its lastOperation.errorCode is logged and nothing after this
            // point runs.
            var created = _buildingsController.Create(buildingId, roomTemplate.building_static_id, spendResources);
            if (!created)
            {
                Debug.LogError("Failed to create building "+buildingId+" for room "+roomId+ ". ErrorCode: "+_buildingsController.lastOperation.errorCode);
                return null;
            }
            
            // Pairs the static building template with the dynamic data the controller just
            // created.
            var building = new Building(buildingData, _buildingsController.GetData(buildingId));
            
            var room = _roomFactory.Create(roomTemplate, roomData);
            room.Faction = _playerFaction;
            room.SetBuildingTemplate(buildingData);
            // Links the room to its building. FinishBuild and CalculateBuildPremiumCost later
            // reach the building through this building_id.
            room.Data.building_id = buildingId;

            // A worker is consumed as one unit of a resource whenever the building template
            // requires one, even when spendResources is false. FinishBuild and
            // FinishBuildInstantly add it back.
            if (_buildingsController.RequiresWorker(room.Building.TemplateId))
            {
                _userController.SpendResource(room.Building.WorkerRequired, 1);
            }
            
            // Level 0 costs are used. Slot 0 is the primary resource and slot 1 the secondary one.
            var buildResourceId = room.Building.GetBuildResource(0, 0);
            var buildSecondaryResourceId = room.Building.GetBuildResource(0, 1);
            var buildCost = room.Building.GetBuildCost(0, 0);
            var buildSecondaryCost = room.Building.GetBuildCost(0, 1);
            if (spendResources)
            {
                _userController.SpendResource(buildResourceId, buildCost);
                _userController.SpendResource(buildSecondaryResourceId, buildSecondaryCost);
            }
            
            // Each operation resolves a new call object from the container, so callbacks can read
            // that call's errorCode.
            var call = _zenject.Resolve<CallCreate>();
            call.Id = room.Id;
            call.StaticId = room.Template.id;
            call.BuildingId = buildingId;
            call.X = room.X;
            call.Y = room.Y;
            // The call is stamped with the room controller's time as advanced by Update above.
            call.Time = _roomController.time;
            // The main improvement is a new placeholder. Its position and orientation come from
            // the mainImprovement argument when one is given. Otherwise X is the room width, so a
            // width of 6 gives X = 6, Y is 0 and there is no orientation. Its data travels with
            // the call.
            if (!string.IsNullOrEmpty(room.Template.main_improvement))
            {
                var newMainImprovement = CreateImprovementPlaceholder(room.Id, room.Template.main_improvement);

                if (newMainImprovement == null)
                {
                    Debug.LogError("Failed to create main improvement");
                    return null;
                }
                
                newMainImprovement.X = mainImprovement != null ? mainImprovement.X : room.Width;
                newMainImprovement.Y = mainImprovement != null ? mainImprovement.Y : 0;
                newMainImprovement.Orientation = mainImprovement != null ? mainImprovement.Orientation : RoomImprovement.EOrientation.None;
                newMainImprovement.Index = 0;
                newMainImprovement.RoomId = room.Id;
                newMainImprovement.Faction = _playerFaction;

                // The placeholder was already registered inside CreateImprovementPlaceholder; this
                // registers it again after its fields are set.
                _roomImprovementsWarehouse.Register(newMainImprovement.Id, newMainImprovement);
                call.MainImprovement = newMainImprovement.Data;
            }

            // Initial improvements from the room are sent with the call. Empty template ids are
            // skipped, and one that cannot be created ends Create with null.
            var improvementModels = new List<RoomImprovementDynamicModel>();
            if (room.InitialImprovements != null)
            {
                for (int i = 0; i < room.InitialImprovements.Length; i++)
                {
                    string improvementTemplateId = room.InitialImprovements[i];
                    if (string.IsNullOrEmpty(improvementTemplateId)) continue;

                    var improvement = CreateImprovementPlaceholder(room.Id, improvementTemplateId);
                    if (improvement == null)
                    {
                        Debug.LogError("Failed to create initial improvement "+improvementTemplateId);
                        return null;
                    }
                    
                    if (mainImprovement != null && improvement == mainImprovement)
                    {
                        improvementModels.Add(mainImprovement.Data);
                        continue;
                    }
                    // Non-main initial improvements start unplaced at (-1, -1), facing right.
                    // Their index is their position among the room template's improvements.
                    improvement.X = -1;
                    improvement.Y = -1;
                    improvement.Orientation = RoomImprovement.EOrientation.Right;
                    improvement.Index = room.GetImprovementIndexByTemplateId(improvementTemplateId);
                    improvement.RoomId = room.Id;

                    _roomImprovementsWarehouse.Register(improvement.Id, improvement);
                    improvementModels.Add(improvement.Data);
                }
            }
            call.InitialImprovements = improvementModels;

            // On success, references are resolved, the room at (x, y) in the base camp is removed
            // and replaced with the registered room for roomId, which is then selected in the main
            // menu, and a build-started event is published for level 0. The room must be in
            // _roomsWarehouse by the time this runs; it is registered below, before Create
            // returns.
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    _roomsWarehouse.ResolveAllReferences();
                    _roomImprovementsWarehouse.ResolveAllReferences();

                    var placeholderRoom = _baseCampController.View.Model.GetRoom(x, y);
                    var placeholderRoomView = _roomController.FindView(placeholderRoom);
                    _baseCampController.RemoveRoom(_baseCampController.View.Model, x, y, true);

                    var placedRoom = _roomsWarehouse.Find(roomId);
                    _baseCampController.PlaceRoom(_baseCampController.View.Model, placedRoom, x, y, true);
                    _baseCampController.View.SelectRoomOnMainMenu(placedRoom);
                    _messageBus.Notify(new RoomBuildStartedEvent(room, 0));
                },
                ()=>
                {
                    // On failure, a failed event is published with the operation name "CREATE" and
                    // the server's error code, then OnSyncerror runs.
                    _messageBus.Notify(new RoomOperationFailedEvent(room, "CREATE", call.errorCode));
                    OnSyncerror();
                });
            
            // Add building and room to session dynamic model.
            _gameDynamicModel.SetBuilding(buildingId, building.Data);
            // The room data is recorded in the dynamic model under roomId, which is what
            // CalculateBuildPremiumCost later reads.
            _gameDynamicModel.SetRoom(roomId, roomData);
            
            _buildingWarehouse.Register(building.Id, building);
            // The room is registered and its references resolved at once. The building only needs
            // registering.
            _roomsWarehouse.RegisterAndResolve(room.Id, room);

            return room;
        }
        
        /// <summary>
        /// Starts an upgrade of an existing room to the given level. The buildings controller
        /// changes the building first, then slots, the main improvement level, the worker and the
        /// resources are updated locally before CallBuild is queued.
        /// </summary>
        public bool Build(string id, int level, bool spendResources = true)
        {
            Update();

			var room = _roomsWarehouse.Find(id);

            if (room == null)
            {
                Debug.LogError("NO ROOM");
                return false;
            }
            
            // On failure nothing local has changed yet, and the method returns false after logging
            // the controller's error code.
            var built = _buildingsController.Build(room.Building.Id, level, spendResources);
            if (!built)
            {
                Debug.LogError("Failed to upgrade room "+id+" to level "+level+". ErrorCode: "+_buildingsController.lastOperation.errorCode);
                return false;
            }
            
            // Slot lists are resized to the counts the room reports once the controller has
            // changed the building.
            room.ResizeFightersSlots(room.FighterSlotsCount);
            room.ResizeWorkersSlots(room.WorkerSlotsCount);

            // The main improvement level is kept equal to the target level.
            if (room.MainImprovement != null)
            {
                room.MainImprovement.Level = level;
            }

            if (_buildingsController.RequiresWorker(room.Building.TemplateId))
            {
                _userController.SpendResource(room.Building.WorkerRequired, 1);
            }
            
            // Costs are read at the target level: slot 0 is primary and slot 1 secondary.
            var buildResourceId = room.Building.GetBuildResource(level, 0);
            var buildSecondaryResourceId = room.Building.GetBuildResource(level, 1);
            var buildCost = room.Building.GetBuildCost(level, 0);
            var buildSecondaryCost = room.Building.GetBuildCost(level, 1);
            if (spendResources)
            {
                _userController.SpendResource(buildResourceId, buildCost);
                _userController.SpendResource(buildSecondaryResourceId, buildSecondaryCost);
            }
            
            var call = _zenject.Resolve<CallBuild>();
            call.Id = id;
            call.Time = _roomController.time;
			_operationsQueue.Enqueue(call,
                ()=>
                {
                    _messageBus.Notify(new RoomBuildStartedEvent(room, level));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomOperationFailedEvent(room, "BUILD", call.errorCode));
                    OnSyncerror();
                });
            return true;
        } // == Build() ==
        
        /// <summary>
        /// Takes the room's current level and upgrades to the next one at once for premium
        /// currency. With level 2, the premium cost and the controller call are for level 3, and
        /// the room data and main improvement levels are each incremented by one.
        /// </summary>
        public bool BuildInstantly(string id, int level, bool spendResources = true)
        {
            int newLevel = level + 1;
            
            Update();

			var room = _roomsWarehouse.Find(id);
            if (room == null)
            {
                Debug.LogError("NO ROOM");
                return false;
            }
            
            // The premium cost is computed before the controller builds, so it reflects the room's
            // state before the upgrade.
            var premiumCost = CalculateBuildPremiumCost(id, newLevel);
            var built = _buildingsController.BuildInstantly(room.Building.Id, newLevel, spendResources);
            if (!built)
            {
                Debug.LogError("Failed to upgrade room instantly "+id+" to level "+newLevel+". ErrorCode: "+_buildingsController.lastOperation.errorCode);
                return false;
            }
            
            room.ResizeFightersSlots(room.FighterSlotsCount);
            room.ResizeWorkersSlots(room.WorkerSlotsCount);
            if (room.MainImprovement != null)
            {
                room.MainImprovement.Level++;
            }
            room.Data.level++;

            if (spendResources)
            {
                // Only premium currency is spent here, and no worker is taken, unlike Build.
                _userController.SpendResource(_buildingsController.resources.GetPremiumId(), premiumCost);
            }
            
            var call = _zenject.Resolve<CallBuildInstantly>();
            call.Id = id;
            call.Time = _roomController.time;
			_operationsQueue.Enqueue(call,
                ()=>
                {
                    // On success the room view is redrawn and shows finish feedback, the base camp
                    // view is refreshed, the base camp menu's materials display is updated, and
                    // the event carries the level passed in, not newLevel.
                    var roomView = _roomController.FindView(room);
                    roomView.UpdateView(room);
                    roomView.ShowFinishBuildFeedback();
                    
                    _baseCampController.View.UpdateView(_baseCampController.View.Model);

                    var baseCampMenu = _menuProvider.GetMenuNow<BaseCampMenu>("UI_BaseCampMenu");
                    baseCampMenu.RefreshMaterials(_userController.GetResourceAmount("materials"));

                    _messageBus.Notify(new RoomBuildInstantlyEvent(room, level));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomOperationFailedEvent(room, "BUILD_INSTANTLY", call.errorCode));
                    OnSyncerror();
                });
            return true;
        } // == BuildInstantly() ==

        /// <summary>
        /// Sends the position data of every room in the base camp except exterior walls. Nothing
        /// changes locally, and a failure only triggers OnSyncerror, with no failed event.
        /// </summary>
        public void UpdateLayout(BaseCamp baseCamp)
        {
            Update();

            var call = _zenject.Resolve<CallUpdateLayout>();
            call.Time = _roomController.time;
            var list = new List<RoomDynamicModel>();

            foreach (var room in baseCamp)
            {
                if (room is ExteriorWall) continue;
                
                list.Add(room.Data);    
            }

            call.RoomsToMove = list;
            
            _operationsQueue.Enqueue(call,
                ()=>
                {},
                ()=>
                {
                    OnSyncerror();
                });
        }
        
        /// <summary>
        /// Completes a timed build. The room must exist, since it is used without a null check. The
        /// worker taken when the build started is returned, and the controller's finished state is
        /// copied into the room's building data.
        /// </summary>
        public bool FinishBuild(string roomId)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);

            var finished = _buildingsController.FinishBuild(room.Building.Id);
            if (!finished)
            {
                Debug.LogError("Failed to finish build of room "+roomId+ " with error " + _buildingsController.lastOperation.errorCode);
                return false;
            }
            
            if (_buildingsController.RequiresWorker(room.Building.TemplateId))
            {
                _userController.AddResourceAmount(room.Building.WorkerRequired, 1);
            }
            
            var buildingData = _buildingsController.GetData(room.Data.building_id);
            // Copying bIsBuilding and level from the controller data makes IsBuilding and the
            // room's level reflect the finished build right away.
            room.Building.Data.bIsBuilding = buildingData.bIsBuilding;
            room.Building.Data.level = buildingData.level;
            
            // This call comes from the call factory rather than being resolved from the container
            // like most others.
            var call = _callFactory.Create<CallFinish>();
            call.Id = roomId;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    _messageBus.Notify(new RoomBuildFinishedEvent(room, room.Level));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomOperationFailedEvent(room, "FINISH", call.errorCode));
                    OnSyncerror();
                });
            return true;
        }
        
        /// <summary>
        /// Finishes a running build at once. When spending, it first checks the player can afford
        /// the premium cost for the next level and returns false without logging if not. IsFree
        /// tells the server whether the finish was free.
        /// </summary>
        public bool FinishBuildInstantly(string roomId, bool spendResources = true)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            // The remaining time is captured before finishing so the success event can report how
            // much time was skipped.
            var remainingTime = _buildingsController.CalculateBuildRemainingTime(room.Building.Id, room.Level + 1);
            var premiumCost = _buildingsController.CalculateFinishPremiumCost(room.Building.Id, room.Level + 1);
            if (spendResources)
            {
                var premiumAmount = _userController.GetResourceAmount(_buildingsController.resources.GetPremiumId());
                if (premiumAmount < premiumCost)
                {
                    return false;
                }
            }
            var finished = _buildingsController.FinishBuildInstantly(room.Building.Id, spendResources);
            if (!finished)
            {
                Debug.LogError("Failed to finish build with premium of room "+roomId+ " with error " + _buildingsController.lastOperation.errorCode);
                return false;
            }
            
            if (_buildingsController.RequiresWorker(room.Building.TemplateId))
            {
                _userController.AddResourceAmount(room.Building.WorkerRequired, 1);
            }
            
            // Same state copy as in FinishBuild, so the room reports the finished level
            // immediately.
            var buildingData = _buildingsController.GetData(room.Data.building_id);
            room.Building.Data.bIsBuilding = buildingData.bIsBuilding;
            room.Building.Data.level = buildingData.level;
            
            var call = _callFactory.Create<CallFinishInstantly>();
            call.Id = roomId;
            call.Time = _roomController.time;
            call.IsFree = !spendResources;
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    // Improvement references are resolved again before the room and base camp
                    // views are redrawn.
                    _roomImprovementsWarehouse.ResolveAllReferences();
                    
                    var roomView = _roomController.FindView(room);
                    roomView.UpdateView(room);
                    _baseCampController.View.UpdateView(_baseCampController.View.Model);
                    
                    _messageBus.Notify(new RoomBuildFinishInstantlyEvent(room, room.Level, remainingTime));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomOperationFailedEvent(room, "FINISH_INSTANTLY", call.errorCode));
                    OnSyncerror();
                });
            
            return true;
        }
        
        public int CalculateBuildPremiumCost(string id, int newLevel)
        {
            // The room's data is read from the dynamic model, so the room must have been recorded
            // there, as Create does.
            var roomData = _gameDynamicModel.GetRoom(id);
            return _buildingsController.CalculateBuildPremiumCost(roomData.building_id, newLevel);
        }

        /// <summary>
        /// Computes production for a room from its workers and publishes a produced event right
        /// away, without a server call. Returns 0 for an unknown room.
        /// </summary>
        public int ProduceResources(string roomId)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return 0;
            }
            
            var workersCount = room.WorkersCount;
            // The array has one entry per worker slot. An empty slot leaves a null entry, so with
            // 3 slots and slot 1 empty the result is [w0, null, w2].
            var workers = new Worker[workersCount];
            for (int i = 0; i < workersCount; i++)
            {
                var character = room.GetWorker(i);
                if (character == null) continue;

                // Each worker contributes its character's total production.
                float charProduction = character.GetTotalProduction();
                Worker worker = new Worker(character.Id, charProduction);
                workers[i] = worker;
            }

            var produced = RoomOperations.ProduceResourcesClient(_buildingsController, room.Building.Id, workers);
            _messageBus.Notify(new RoomResourcesProducedEvent(room, room.GetProducedResourceId(room.Level), produced));
            return produced;
        }
        
        /// <summary>
        /// The same as ProduceResources, but each worker carries its character's
        /// ProductionBoostFactor instead of its total production, and the combined calculation is
        /// used.
        /// </summary>
        public int ProduceResourcesCombined(string roomId)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return 0;
            }
            
            var workersCount = room.WorkersCount;
            var workers = new Worker[workersCount];
            
            for (int i = 0; i < workersCount; i++)
            {
                var character = room.GetWorker(i);
                if (character == null) continue;
                
                Worker worker = new Worker(character.Id, character.ProductionBoostFactor);
                workers[i] = worker;
            }

            var produced = RoomOperations.ProduceResourcesCombinedClient(_buildingsController, room.Building.Id, workers);

            _messageBus.Notify(new RoomResourcesProducedEvent(room, room.GetProducedResourceId(room.Level), produced));
            return produced;
        }
        
        /// <summary>
        /// Collects only while the player holds less of the room's produced resource than the
        /// maximum capacity. With a capacity of 1000 and an amount of 1000, it returns 0 and does
        /// nothing. Otherwise it produces, collects from the building, credits the player and
        /// queues CallCollect.
        /// </summary>
        public int CollectResources(string id)
        {
            Update();

            var room = _roomsWarehouse.Find(id);
            if (_userController.GetResourceAmount(room.GetProducedResourceId()) < _buildingsController.CalculateMaxCapacity(room.GetProducedResourceId()))
            {
                // ProduceResources publishes its own produced event immediately. The success
                // callback below publishes another one along with the collected event.
                var produced = ProduceResources(id);
                var resourcesCollected = _buildingsController.CollectResources(room.Building.Id);
                _userController.AddResourceAmount(room.GetProducedResourceId(), resourcesCollected);
                
                var call = _zenject.Resolve<CallCollect>();
                call.Id = id;
                // This call is stamped with the buildings controller's time, while the other calls
                // in this class use the room controller's time.
                call.Time = _buildingsController.time;
                _operationsQueue.Enqueue(call,
                    ()=>{
                        _messageBus.Notify(new RoomResourcesProducedEvent(room, room.GetProducedResourceId(room.Level), produced));
                        _messageBus.Notify(new RoomResourcesCollectedEvent(room, room.GetProducedResourceId(room.Level), resourcesCollected));
                    },
                    ()=>
                    {
                        _messageBus.Notify(new RoomOperationFailedEvent(room, "COLLECT", call.errorCode));
                        OnSyncerror();
                    });
                return resourcesCollected;
            }

            return 0;
        }
        
        /// <summary>
        /// Returns 0 for an unknown room and otherwise defers to BuildingSystem with the room's
        /// building id.
        /// </summary>
        public int BoostProduction(string id)
        {
            var room = _roomsWarehouse.Find(id);
            if (room == null)
            {
                return 0;
            }
            
            return _buildingSystem.BoostProduction(room.Building.Id);
        }
        
        public int CalculateRemainingBoostTime(string id)
        {
            // The room must exist, since it is used without a null check.
            var room = _roomsWarehouse.Find(id);
            return _buildingSystem.CalculateRemainingBoostTime(room.Building.Id);
        }
        
        public int CalculateBuildRemainingTime(string id, int level)
        {
            var room = _roomsWarehouse.Find(id);
            // Returns -1 and logs for an unknown room.
            if (room == null)
            {
                Debug.LogError("Room id " + id + " not found in roomsWarehouse!");
                return -1;
            }

            return _buildingSystem.CalculateBuildRemainingTime(room.Building.Id, level);
        }
        
        public bool CheckBuildCompletion(string id)
        {
            // The room must exist here and in CancelBuild below, since neither checks for null.
            var room = _roomsWarehouse.Find(id);
            return _buildingSystem.CheckBuildCompletion(room.Building.Id);
        }
        
        public int CancelBuild(string id)
        {
            var room = _roomsWarehouse.Find(id);
            return _buildingSystem.CancelBuild(room.Building.Id);
        }

        /// <summary>
        /// Called by every failure callback. A SyncErrorEvent is raised only when the configuration
        /// is a ConfigurationStaticModel with restart_on_sync_error set. Otherwise the failure is
        /// reported only by the operation's own event.
        /// </summary>
        private void OnSyncerror()
        {
            var configuration = _gameStaticModel.GetConfiguration() as ConfigurationStaticModel;
            if (configuration != null && configuration.restart_on_sync_error)
            {
                _messageBus.Notify(new SyncErrorEvent());
            }
        }
        
        public string GenerateRoomId(string templateId)
        {
            string id;
            // A template id equal to the main building id reuses that id, so there is a single
            // main building.
            if (templateId == _buildingsController.main_building_id)
            {
                id = _buildingsController.main_building_id;
            }
            else
            {
                // Other ids combine the server timestamp and a random integer from 100000 up to,
                // but not including, Int32.MaxValue. For example, timestamp 5000 could give
                // "ID5000-123456".
                id = "ID" + _serverTime.GetServerTimestamp() + "-" + UnityEngine.Random.Range(100000, Int32.MaxValue);
            }

            return id;
        }

        /// <summary>
        /// Sends a new worker assignment to the server without changing anything locally. Ids that
        /// are not found, or are not zombies Characters, are skipped, and the method always returns
        /// true.
        /// </summary>
        public bool UpdateWorkersAssigment(string[] workersId)
        {
            Update();

            List<Character> characters = new List<Character>(workersId.Length);
            foreach (var id in workersId)
            {
                var character = _charactersWarehouse.Find(id) as Character;
                if (character == null)
                {
                    continue;
                }

                characters.Add(character);
            }
            
            var call = _zenject.Resolve<CallUpdateWorkers>();
            call.Workers = characters;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    // On success, characters are grouped by their AssignedRoom as it stands when
                    // the callback runs, and one workers-updated event is published per distinct
                    // room with that room's characters.
                    List<RoomModel> rooms = new List<RoomModel>();

                    foreach (var character in characters)
                    {
                        if (rooms.Contains(character.AssignedRoom)) continue;
                        rooms.Add(character.AssignedRoom);
                    }

                    foreach (var room in rooms)
                    {
                        List<Character> roomWorkers = new List<Character>();

                        foreach (var character in characters)
                        {
                            if (character.AssignedRoom == room)
                            {
                                roomWorkers.Add(character);
                            }
                        }

                        _messageBus.Notify(new RoomWorkersUpdatedEvent(room, roomWorkers));
                    }
                },
                ()=>
                {
                    // On failure, each distinct assigned room gets its own failed event, then
                    // OnSyncerror runs once.
                    List<RoomModel> rooms = new List<RoomModel>();

                    foreach (var character in characters)
                    {
                        if (rooms.Contains(character.AssignedRoom)) continue;
                        rooms.Add(character.AssignedRoom);
                    }
                    
                    foreach (var room in rooms)
                    {
                        _messageBus.Notify(new RoomOperationFailedEvent(room, "UPDATE_WORKERS", call.errorCode));
                    }
                    OnSyncerror();
                });
            return true;
        }
        
        /// <summary>
        /// Mirrors UpdateWorkersAssigment for fighters: it sends CallUpdateFighters and publishes
        /// fighters-updated events grouped by assigned room.
        /// </summary>
        public bool UpdateDefendersAssigment(string[] defendersId)
        {
            Update();

            List<Character> characters = new List<Character>(defendersId.Length);
            foreach (var id in defendersId)
            {
                var character = _charactersWarehouse.Find(id) as Character;
                if (character == null)
                {
                    continue;
                }

                characters.Add(character);
            }
            
            var call = _zenject.Resolve<CallUpdateFighters>();
            call.Fighters = characters;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    List<RoomModel> rooms = new List<RoomModel>();

                    foreach (var character in characters)
                    {
                        if (rooms.Contains(character.AssignedRoom)) continue;
                        rooms.Add(character.AssignedRoom);
                    }

                    foreach (var room in rooms)
                    {
                        List<Character> roomFighters = new List<Character>();

                        foreach (var character in characters)
                        {
                            if (character.AssignedRoom == room)
                            {
                                roomFighters.Add(character);
                            }
                        }

                        _messageBus.Notify(new RoomFightersUpdatedEvent(room, roomFighters));
                    }
                },
                ()=>
                {
                    List<RoomModel> rooms = new List<RoomModel>();

                    foreach (var character in characters)
                    {
                        if (rooms.Contains(character.AssignedRoom)) continue;
                        rooms.Add(character.AssignedRoom);
                    }
                    
                    foreach (var room in rooms)
                    {
                        _messageBus.Notify(new RoomOperationFailedEvent(room, "UPDATE_FIGHTERS", call.errorCode));
                    }
                    OnSyncerror();
                });
            return true;
        }
        
        /// <summary>
        /// Places an improvement that already exists in the improvement warehouse, for example one
        /// made by CreateImprovementPlaceholder, into a room at level 0, paying its first-level
        /// cost. It returns false if the room or improvement is missing, the template does not
        /// match, the player cannot pay, or the room refuses the position.
        /// </summary>
        public bool CreateImprovement(string roomId, string improvementId, int index, int x, int y, RoomImprovement.EOrientation orientation)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return false;
            }
            
            var improvement = _roomImprovementsWarehouse.Find(improvementId);
            if (improvement == null)
            {
                return false;
            }
            
            // The improvement's template must match the room template's improvement at that index,
            // and index must be within that array.
            if (improvement.TemplateId != room.Template.improvements[index]) {
                return false;
            }
            
            // These fields are set before the cost and placement checks below, so a false return
            // from those checks leaves them changed.
            improvement.X = x;
            improvement.Y = y;
            improvement.Index = index;
            improvement.Orientation = orientation;
            improvement.Level = 0;
            improvement.HealthPoints = improvement.Template.hp[0];
            improvement.RoomId = roomId;

            var buildResourceId = improvement.Template.build_resource[0];
            var buildCost = improvement.Template.build_cost[0];
            if (_userController.GetResourceAmount(buildResourceId) < buildCost)
            {
                return false;
            }
            
            if (!room.PlaceImprovement(improvement, x, y))
            {
                return false;
            }
            
            // Resources are spent only after PlaceImprovement has accepted the position.
            _userController.SpendResource(buildResourceId, buildCost);
            
            _roomImprovementsWarehouse.RegisterAndResolve(improvement.Id, improvement);
            
            var call = _zenject.Resolve<CallCreateImprovement>();
            call.Id = improvement.Id;
            call.RoomModel = room;
            call.Index = index;
            call.Orientation = improvement.Orientation;
            call.X = x;
            call.Y = y;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    // On success, only this improvement's and this room's references are resolved,
                    // not the whole warehouses.
                    _roomImprovementsWarehouse.ResolveReferences(improvement.Id);
                    _roomsWarehouse.ResolveReferences(room.Id);
                    
                    _messageBus.Notify(new RoomImprovementBuildStartedEvent(room, improvement, 0));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomImprovementOperationFailedEvent(room, improvement, call.errorCode));
                    OnSyncerror();
                });
            return true;
        }

        /// <summary>
        /// Like CreateImprovement, but paid in premium currency. The price is the premium
        /// conversion of the template's first-level build cost.
        /// </summary>
        public bool CreateImprovementInstantly(string roomId, string improvementId, int index, int x, int y, RoomImprovement.EOrientation orientation)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return false;
            }

            var improvement = _roomImprovementsWarehouse.Find(improvementId);
            if (improvement == null)
            {
                return false;
            }

            if (improvement.TemplateId != room.Template.improvements[index])
            {
                return false;
            }

            improvement.X = x;
            improvement.Y = y;
            improvement.Index = index;
            improvement.Orientation = orientation;
            improvement.Level = 0;
            improvement.HealthPoints = improvement.Template.hp[0];
            improvement.RoomId = roomId;

            var resourceId = _buildingsController.resources.GetPremiumId();
            var cost = CalculateUpgradeImprovementPremiumCost(improvement.TemplateId);
            if (_userController.GetResourceAmount(resourceId) < cost)
            {
                return false;
            }

            var initialCost = _buildingsController.resources.CalculateConversionToPremium(resourceId, cost);
            if (!room.PlaceImprovement(improvement, x, y))
            {
                return false;
            }

            _userController.SpendResource(resourceId, cost);

            _roomImprovementsWarehouse.RegisterAndResolve(improvement.Id, improvement);

            var call = _zenject.Resolve<CallCreateImprovementInstantly>();
            call.Id = improvement.Id;
            call.RoomModel = room;
            call.Index = index;
            call.Orientation = improvement.Orientation;
            call.X = x;
            call.Y = y;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                () =>
                {
                    _roomImprovementsWarehouse.ResolveReferences(improvement.Id);
                    _roomsWarehouse.ResolveReferences(room.Id);
                    
                    _messageBus.Notify(new RoomImprovementBuildInstantlyEvent(room, improvement, call.errorCode));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomImprovementOperationFailedEvent(room, improvement, call.errorCode));
                    OnSyncerror();
                });
            return true;
        } // == CreateImprovementInstantly() ==

        /// <summary>
        /// Raises a placed improvement by one level, paying the build cost of the new level. With
        /// level 1, the cost for level 2 is charged and the data level becomes 2 before the call is
        /// queued. The room must already contain the improvement.
        /// </summary>
        public bool UpgradeImprovement(string roomId, string improvementId)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return false;
            }

            var improvement = _roomImprovementsWarehouse.Find(improvementId);
            if (improvement == null)
            {
                return false;
            }

            if (!room.HasImprovement(improvement))
            {
                return false;
            }

            var newLevel = improvement.Level + 1;
            var buildResourceId = improvement.GetBuildResourceId(newLevel);
            var buildCost = improvement.GetBuildCost(newLevel);
            if (_userController.GetResourceAmount(buildResourceId) < buildCost)
            {
                return false;
            }

            _userController.SpendResource(buildResourceId, buildCost);
            improvement.Data.level++;

            var call = _zenject.Resolve<CallUpgradeImprovement>();
            call.Improvement = improvement;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                ()=>
                {
                    // The event carries the new level computed before the local increment.
                    _messageBus.Notify(new RoomImprovementBuildStartedEvent(room, improvement, newLevel));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomImprovementOperationFailedEvent(room, improvement, call.errorCode));
                    OnSyncerror();
                });
            return true;
        }
        
        /// <summary>
        /// Premium price of upgrading an existing improvement to newLevel. Returns -1 when the
        /// improvement id is unknown.
        /// </summary>
        public int CalculateUpgradeImprovementPremiumCost(string improvementId, int newLevel)
        {
            var improvement = _roomImprovementsWarehouse.Find(improvementId);
            if (improvement == null)
            {
                return -1;
            }

            return _buildingsController.resources.CalculateConversionToPremium(improvement.GetBuildResourceId(newLevel), improvement.GetBuildCost(newLevel));
        }

        /// <summary>
        /// Premium price of an improvement template's first level, from build_resource[0] and
        /// build_cost[0]. Returns -1 when the template is unknown.
        /// </summary>
        public int CalculateUpgradeImprovementPremiumCost(string templateId)
        {
            var improvementTemplate = _gameStaticModel.GetRoomImprovement(templateId);
            if (improvementTemplate == null)
            {
                return -1;
            }

            return _buildingsController.resources.CalculateConversionToPremium(improvementTemplate.build_resource[0], improvementTemplate.build_cost[0]); 
        }
        
        /// <summary>
        /// Premium counterpart of UpgradeImprovement. The price comes from the id-and-level
        /// overload above, and the level is raised locally before the call is queued.
        /// </summary>
        public bool UpgradeImprovementInstantly(string roomId, string improvementId)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return false;
            }

            var improvement = _roomImprovementsWarehouse.Find(improvementId);
            if (improvement == null)
            {
                return false;
            }

            if (!room.HasImprovement(improvement))
            {
                return false;
            }

            var newLevel = improvement.Level + 1;
            var resourceId = _buildingsController.resources.GetPremiumId();
            var cost = CalculateUpgradeImprovementPremiumCost(improvementId, newLevel);
            if (_userController.GetResourceAmount(resourceId) < cost)
            {
                return false;
            }

            _userController.SpendResource(resourceId, cost);
            improvement.Data.level++;

            var call = _zenject.Resolve<CallUpgradeImprovementInstantly>();
            call.Improvement = improvement;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                () =>
                {
                    _messageBus.Notify(new RoomImprovementBuildInstantlyEvent(room, improvement, newLevel));
                },
                ()=>
                {
                    _messageBus.Notify(new RoomImprovementOperationFailedEvent(room, improvement, call.errorCode));
                    OnSyncerror();
                });
            return true;
        }

        /// <summary>
        /// Sends the room's current improvement layout to the server without changing anything
        /// locally. Callers move improvements first and then call this to persist them.
        /// </summary>
        public bool UpdateInternalLayout(string roomId)
        {
            Update();

            var room = _roomsWarehouse.Find(roomId);
            if (room == null)
            {
                return false;
            }

            var call = _zenject.Resolve<CallUpdateInternalLayout>();
            call.RoomModel = room;
            call.Improvements = room.Improvements;
            call.Time = _roomController.time;
            _operationsQueue.Enqueue(call,
                () =>
                {
                    _messageBus.Notify(new RoomLayoutUpdatedEvent(room));
                },
                () =>
                {
                    _messageBus.Notify(new RoomOperationFailedEvent(room, "UPDATE_LAYOUT", call.errorCode));
                    OnSyncerror();
                });
            return true;
        }

        public string GenerateRoomImprovementId(string userId, string improvementTemplateId)
        {
            // The template id and timestamp are joined without a separator, so template "bed",
            // timestamp 5000 and user "u42" give "bed5000-u42".
            string id = improvementTemplateId+_serverTime.GetServerTimestamp()+"-"+userId;
            return id;
        }

        /// <summary>
        /// Makes an improvement at level 0 for a room and registers it in the improvement
        /// warehouse. It checks that the player can afford the first-level cost but does not spend
        /// it. Returns null, with a log, if the template is missing or the player cannot afford it.
        /// </summary>
        public RoomImprovement CreateImprovementPlaceholder(string roomId, string templateId)
        {
            var template = _gameStaticModel.GetRoomImprovement(templateId);
            if (template == null)
            {
                Debug.LogError("Missing improvement template with id "+templateId);
                return null;
            }

            var buildResourceId = template.build_resource[0];
            var buildCost = template.build_cost[0];
            if (_userController.GetResourceAmount(buildResourceId) < buildCost)
            {
                Debug.LogError("Failed to create improvement "+ template + " due to a lack of resources");
                return null;
            }
            
            var improvementData = new RoomImprovementDynamicModel
            {
                id = GenerateRoomImprovementId(_userController.View.Model.Id, template.id),
                level = 0,
                templateId = templateId,
                roomId = roomId
            };

            var improvement =_roomImprovementFactory.Create(template, improvementData);
            // Health starts at the template's first-level value.
            improvement.HealthPoints = template.hp[0];
            _roomImprovementsWarehouse.Register(improvement.Id, improvement);

            return improvement;
        }
        
        /// <summary>
        /// Formats a number of seconds with its two largest units, dropping a zero second unit:
        /// 90061 gives "1d 1h", 3600 gives "1h", 125 gives "2m 5s", and 0 gives "0s".
        /// </summary>
        public string FormatBuildingTime(int remainingTime)
        {
            var remainingTimeSpan = TimeSpan.FromSeconds(remainingTime);

            var builtTimeString = string.Empty;
            // Each unit check uses the absolute duration, and the first unit found returns
            // straight away.
            if (remainingTimeSpan.Duration().Days > 0)
            {
                builtTimeString = string.Format("{0}{1}", string.Format("{0}d", remainingTimeSpan.Days), remainingTimeSpan.Hours > 0 ? string.Format(" {0}h", remainingTimeSpan.Hours) : string.Empty);
                return builtTimeString;
            }
            
            if (remainingTimeSpan.Duration().Hours > 0)
            {
                builtTimeString = string.Format("{0}{1}", string.Format("{0}h", remainingTimeSpan.Hours), remainingTimeSpan.Minutes > 0 ? string.Format(" {0}m", remainingTimeSpan.Minutes) : string.Empty);
                return builtTimeString;
            } 
            
            if (remainingTimeSpan.Duration().Minutes > 0)
            {
                builtTimeString = string.Format("{0}{1}", string.Format("{0}m", remainingTimeSpan.Minutes), remainingTimeSpan.Seconds > 0 ? string.Format(" {0}s", remainingTimeSpan.Seconds) : string.Empty);
                return builtTimeString;
            }
            
            // Reached only for durations under a minute, when the string is still empty. It shows
            // the seconds, or "0s" when there are none.
            if (string.IsNullOrEmpty(builtTimeString))
            {
                builtTimeString = string.Format("{0}", remainingTimeSpan.Duration().Seconds > 0 ? string.Format("{0}s", remainingTimeSpan.Seconds) : "0s");
            }

            return builtTimeString;
        }
    } // == Class RoomSystem ==
} // == Namespace ==
