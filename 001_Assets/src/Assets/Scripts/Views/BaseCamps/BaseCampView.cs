/*
 * Renders a base camp model as sector, room and character views and routes player-facing mode
 * changes through the states controller. Show lays out a sector view per grid cell, refreshes
 * every room view and places characters either at their assigned room or in spawn-point slots. It
 * then subscribes to building-finished events and enters management mode when a different
 * player-faction camp is shown. Clean reverses this and hides the background. The spawn-slot lists
 * are created by the first Show, and FreeAllCharacters and the spawn-point methods depend on them.
 */
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.States.MainScene;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using DG.Tweening;
using zaltanix.buildings;
using Zaltanix;
using Zaltanix.Game;
using Zenject;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Views.BaseCamps
{
    /// <summary>
    /// Setup happens in Show rather than in Initialize, which is empty.
    /// </summary>
    public class BaseCampView : View<BaseCamp>, IInitializable
    {
        [Inject]protected SectorController sectorsController;
        [Inject]protected RoomController roomsController;
        [Inject]protected BaseCampController baseCampController;
        [Inject]protected CharactersController charactersController;
        /// <summary>
        /// Used only to subscribe and unsubscribe the BuildingFinishedEvent handler.
        /// </summary>
        [Inject]private IMessageBus _messageBus;  
        [Inject] protected UIController ui;

        [Inject] private RoomSystem _roomSystem;
        [Inject] private IWarehouse<RoomModel> _roomsWarehouse;        
        /// <summary>
        /// The local player's dynamic state, scanned in OnBuildingFinishedEvent to find which room
        /// owns a finished building.
        /// </summary>
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
        [Inject] private AssertionSystem _assertionSystem;

        [Inject]
        public StatesController StatesController {get; private set;}

        [HideInInspector] public RectTransform skillsParent;

        public Transform charactersParent;

        //It represents where to read the mouse position, in world coordinates, from the grid system.
        public MouseToGrid mouseToGrid = default;
        public MouseToUi mouseToUi = default;

        [Header("Deploy")]
        public Transform leftDeployArea;
        /// <summary>
        /// Index i of this array pairs with slot i of _charactersInLeftSpawnPoint; element 0's
        /// rotation is also used for characters sent to assigned rooms.
        /// </summary>
        public Transform[] leftSpawnPoints;
        public Transform rightDeployArea;
        /// <summary>
        /// Index i pairs with slot i of _charactersInRightSpawnPoint.
        /// </summary>
        public Transform[] rightSpawnPoints;

        [Header("Background")]
        [SerializeField] private GameObject _backgroundContainer;
        
        /// <summary>
        /// Makes SubscribeToEvents and UnsubscribeToEvents idempotent, so showing the camp
        /// repeatedly never registers the handler twice.
        /// </summary>
        private bool _isSubscribedToEvents = false;

        Action<IMessageBusEvent> _onBuildingFinishedEvent;

        /// <summary>
        /// Occupancy per left spawn point: a null entry is a free slot. It has the same length as
        /// leftSpawnPoints.
        /// </summary>
        private List<Character> _charactersInLeftSpawnPoint;
        private List<Character> _charactersInRightSpawnPoint;

        /// <summary>
        /// The last model passed to Show. Management mode is entered only when the shown model
        /// differs from it: Show(A) then Show(A) enters once, while Show(A) then Show(B) enters
        /// twice if both belong to the player.
        /// </summary>
        private BaseCamp _oldBaseCamp = null;

        #region Initialization
        /// <summary>
        /// Workers of this faction are never given a view in ShowAllCharacters.
        /// </summary>
        [Inject(Id="rival")] private Faction _rivalFaction;
        /// <summary>
        /// Show enters management mode only for camps whose Faction equals this one.
        /// </summary>
        [Inject(Id="player")] private Faction _playerFaction;

        [Inject] private UIController _uicontroller;

        public void Initialize()
        {
            
        }

        protected override void Show(BaseCamp model)
        {
            mouseToUi.Initialize();
            // The grid must know the camp size before ConvertToWorldPosition is used for sectors
            // and rooms below.
            mouseToGrid.Initialize(model.Width, model.Height);

            for (int x = 0; x < model.Width; x++)
            {
                for (int y = 0; y < model.Height; y++)
                {
                    //We hide the hole methods to instantly create a sector view or reuse an existing one.
                    Sector sectorModel = model.GetSector(x, y);
                    if(sectorModel == null)
                        continue;
                    // Looks up an existing view by sector id so that showing the camp again reuses
                    // views instead of creating duplicates.
                    SectorView sectorView = sectorsController.Find((Sector viewModel) => {return viewModel.Id == sectorModel.Id;});
                    if (sectorView == null)
                    {
                        sectorView = sectorsController.Show(model.GetSector(x, y), transform);
                    }
                    // Grid coordinates and world position are reapplied to reused views as well as
                    // new ones.
                    sectorView.GlobalGridX = x;
                    sectorView.GlobalGridY = y;
                    sectorView.transform.position = mouseToGrid.ConvertToWorldPosition(x, y);
                }
            }

            // RefreshRoom creates, updates or frees each room's view depending on whether the room
            // is placed.
            foreach (var RoomModel in model)
            {
                RefreshRoom(RoomModel);
            }
            
            //We fill Spawn Character lists with null.
            if (_charactersInLeftSpawnPoint == null)
            {
                // The lists are built only once with one null per spawn point, for example three
                // left points give [null, null, null]. Later Shows keep the existing entries,
                // which FreeAllCharacters resets.
                _charactersInLeftSpawnPoint = new List<Character>();
                for (int i = 0; i < leftSpawnPoints.Length; i++)
                {
                    _charactersInLeftSpawnPoint.Add(null);
                }
            }

            if (_charactersInRightSpawnPoint == null)
            {
                _charactersInRightSpawnPoint = new List<Character>();
                for (int i = 0; i < rightSpawnPoints.Length; i++)
                {
                    _charactersInRightSpawnPoint.Add(null);
                }
            }

            // Runs after the slot lists exist, because characters without an assigned room claim
            // slots.
            ShowAllCharacters();

            SubscribeToEvents();
            baseCampController.RefreshUndegroundTiles(Model);

            // Compares by reference with the last shown model; see _oldBaseCamp.
            if (_oldBaseCamp != model && Model.Faction == _playerFaction)
            {
                EnterManagementMode();
            }
            _oldBaseCamp = model;
            _backgroundContainer.SetActive(true);
        }

        /// <summary>
        /// Unsubscribes first so a building-finished event, whose handler redraws the camp, cannot
        /// arrive during teardown.
        /// </summary>
        public override void Clean()
        {
            UnsubscribeToEvents();

            // With no model shown, only the character and background teardown runs.
            if (Model != null)
            {
                for (int x = 0; x < Model.Width; x++)
                {
                    for (int y = 0; y < Model.Height; y++)
                    {
                        Sector sectorModel = Model.GetSector(x, y);
                        if(sectorModel == null)
                            continue;
                        // Sectors without a view are skipped, so freeing never acts on a missing
                        // view.
                        SectorView sectorView = sectorsController.Find((Sector viewModel) => {return viewModel.Id == sectorModel.Id;});
                        if (sectorView != null)
                        {
                            //If we found a view, this will recycle it!
                            sectorsController.FreeView(sectorView);
                        }
                    }
                }

                foreach (var RoomModel in Model)
                {
                    roomsController.FreeView(RoomModel);
                }
            }

            FreeAllCharacters();
            _backgroundContainer.SetActive(false);
            // Runs last because the steps above still read Model.
            base.Clean();
        }

        #endregion

        #region Events
        public void SubscribeToEvents()
        {
            if(_isSubscribedToEvents)
            {
                return;
            }

            _messageBus.Subscribe<BuildingFinishedEvent>(OnBuildingFinishedEvent);
            _isSubscribedToEvents = true;
        }

        public void UnsubscribeToEvents()
        {
            if(!_isSubscribedToEvents)
            {
                return;
            }

            _messageBus.UnSubscribe<BuildingFinishedEvent>(OnBuildingFinishedEvent);
            _isSubscribedToEvents = false;
        }

        /// <summary>
        /// Maps a finished building to its room by scanning the local player's rooms for a matching
        /// building_id; the first match wins. If no room matches, it logs a warning and stops.
        /// Otherwise it completes the build only while building.IsBuilding is true. It then plays
        /// the finish feedback on the room's view, if one exists, and redraws the camp.
        /// </summary>
        private void OnBuildingFinishedEvent(IMessageBusEvent messageBusEvent)
        {
            // The cast holds because this handler is registered only for BuildingFinishedEvent.
            BuildingFinishedEvent message = (BuildingFinishedEvent)messageBusEvent;

            Building building = message.building;
         
            // Empty means no owning room was found.
            string roomId = string.Empty;
            foreach (string roomModelId in _gameDynamicModel.Rooms)
            {
                RoomDynamicModel roomModel = _gameDynamicModel.GetRoom(roomModelId);                
                if (roomModel.building_id == building.Id)
                {
                    roomId = roomModelId;
                    break;
                }
            }

            if (string.IsNullOrEmpty(roomId))
            {
                Debug.LogWarning($"No room associated with building {building.Id} was found.");
                return;
            }

            if (building.IsBuilding)
            {
                _roomSystem.FinishBuild(roomId);   
            }         

            // Runs whether or not the build was completed above, so the feedback and redraw also
            // happen for buildings that are not in progress.
            RoomModel RoomModel = _roomsWarehouse.Find(roomId);           
            if (RoomModel != null)
            {
                RoomView roomView = roomsController.FindView(RoomModel);
                if (roomView != null)
                {
                    roomView.ShowFinishBuildFeedback();
                }
            }
            
            // Redraws the whole camp with the current model so the finished room is reflected.
            UpdateView(Model);
        }

        #endregion

        #region Optimization
        public void OptimizeRendering()
        {
            Debug.Log("Optimizing base camp rendering using static batching.");
            // Rooms without a view are skipped; every other room view is made static.
            foreach(RoomModel room in Model)
            {
                RoomView roomView = roomsController.FindView(room);
                if (roomView != null)
                {
                    roomView.MakeStatic();
                }
            }
        }
        #endregion

        #region Character logic
        /// <summary>
        /// Skips characters with an empty Type, the template id "MAIN_PLAYER" and rival-faction
        /// workers. Each remaining character reuses its existing view or gets a new one under
        /// charactersParent. Characters with an assigned room teleport there and start patrolling.
        /// The others take the first left slot, then the first right slot, and as a last resort a
        /// random x in [-1, 1] at a fixed height and depth.
        /// </summary>
        public void ShowAllCharacters()
        {
            foreach (Character character in Model.Characters)
            {
                if (string.IsNullOrEmpty(character.Type))
                    continue;
                
                if (character.Template.id == "MAIN_PLAYER")
                    continue;

                //Workers of the rival faction are not shown.
                bool isPlayerMainPatrol = (character.Role == CharacterStaticModel.ERole.Worker && character.Faction == _rivalFaction);
                if (isPlayerMainPatrol)
                    continue;
                
                CharacterView view = charactersController.FindView(character);
                if (view == null)
                {
                    view = charactersController.Show(character, charactersParent);
                }

                // Show can yield no view, in which case the character is left unplaced.
                if (view == null)
                    continue;
                if(character.AssignedRoom!=null)
                {
                    MoveToAssignedRoom(view);
                    StartPatrol(view);
                }
                else
                {
                    // Left slots are tried before right slots; each returns false only when every
                    // slot is held by other characters.
                    if(!MoveToLeftSpawnPoint(view))
                    {
                        if(!MoveToRightSpawnPoint(view))
                        {
                        //If we don't even have a Spawn Point for the character we add it in random position...
                            view.MovementController.Teleport(new Vector3(UnityEngine.Random.Range(-1.0F, 1.0F),10.6f, -2.5f), Quaternion.identity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Frees every character view, then empties every slot. The lists keep their length so they
        /// stay aligned with the spawn-point arrays.
        /// </summary>
        public void FreeAllCharacters()
        {
            charactersController.FreeAllViews();
            for (int i = 0; i < _charactersInLeftSpawnPoint.Count; i++)
            {
                _charactersInLeftSpawnPoint[i] = null;
            }

            for (int i = 0; i < _charactersInRightSpawnPoint.Count; i++)
            {
                _charactersInRightSpawnPoint[i] = null;
            }
        }
        #endregion

        #region Room logic
        /// <summary>
        /// For a placed room, creates or updates its view, moves it to the room's X, Y cell and
        /// refreshes sectors, improvements and building info, optionally making it static. For an
        /// unplaced room that still has a view, the view is freed. An unplaced room without a view
        /// is left alone.
        /// </summary>
        public void RefreshRoom(RoomModel room, bool setAsStatic = false)
        {
            RoomView roomView = roomsController.FindView(room);
            if (room.IsPlaced)
            {
                if (roomView == null)
                {
                    roomView = roomsController.Show(room, transform);
                }
                else
                {
                    roomView.UpdateView(room);
                }

                // Show can yield no view; nothing is positioned then.
                if(roomView == null)
                    return;

                roomView.transform.position = mouseToGrid.ConvertToWorldPosition(room.X, room.Y);
                roomView.RefreshSectors();
                roomView.RefreshImprovements();
                roomView.RefreshBuildingInfo();

                if (setAsStatic)
                    roomView.MakeStatic();
            }
            else if (roomView != null)
            {
                roomsController.FreeView(roomView);
            }
        }

        /// <summary>
        /// Converts a world point to a cell by removing the building-grid x offset, dividing by the
        /// sector size and flooring. For example, with offset 2 and sector width 4, x = 9.5 gives
        /// floor(7.5 / 4) = 1, while x = 1 gives floor(-0.25) = -1, which fails the bounds check
        /// and returns null.
        /// </summary>
        public RoomView GetRoomViewFromWorld(Vector3 worldPosition)
        {
            //We get the grid position rounded down towards negative infinity.
            float gridX = Mathf.FloorToInt((worldPosition.x - baseCampController.BuildingGridObjectsOffset) /roomsController.SectorDimensions.x);

            //We get the grid position rounded down towards negative infinity.
            float gridY = Mathf.FloorToInt(worldPosition.y /roomsController.SectorDimensions.y);
            
            //We check outside boundaries.
            if (gridX >= 0 && gridX < Model.Width && gridY >= 0 && gridY < Model.Height)
            {
                RoomModel roomModel = Model.GetRoom((int) gridX, (int) gridY);
                if (roomModel != null)
                {
                    return roomsController.FindView(roomModel);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for cells outside the camp, empty cells, or rooms without a view.
        /// </summary>
        public RoomView GetRoomViewFromGrid(int x, int y)
        {
            //We check outside boundaries.
            if (x >= 0 && x < Model.Width && y >= 0 && y < Model.Height)
            {
                RoomModel roomModel = Model.GetRoom(x, y);
                if (roomModel != null)
                {
                    return roomsController.FindView(roomModel);
                }
            }
            return null;
        }

        /// <summary>
        /// Uses mouseToGrid's rounded grid conversion, not the floor-based math of
        /// GetRoomViewFromWorld.
        /// </summary>
        public bool IsInsideRoom(Vector3 worldPosition)
        {
            Vector2 gridPosition = mouseToGrid.ConvertToGridPositionRounded(worldPosition);
            return HasRoom(gridPosition);
        }

        public bool HasRoom(Vector2 gridPosition)
        {
            return Model.HasRoom(gridPosition);
        }

        /// <summary>
        /// Same conversion as IsInsideRoom, but checks for invisible rooms through the model.
        /// </summary>
        public bool IsInsideInvisibleRoom(Vector3 worldPosition)
        {
            Vector2 gridPosition = mouseToGrid.ConvertToGridPositionRounded(worldPosition);
            return HasInvisibleRoom(gridPosition);
        }

        public bool HasInvisibleRoom(Vector2 gridPosition)
        {
            return Model.HasInvisibleRoom(gridPosition);
        }
        #endregion

        #region Patrol logic
        private void StartPatrol(CharacterView view)
        {
            view.StartPatrol();
        }
        #endregion

        #region Highlighter logic (sectors and rooms)

        /// <summary>
        /// When the hovered cell is invalid, it returns without changing any highlight.
        /// HighlightHoveredRoom instead clears room highlights in that case.
        /// </summary>
        public void HighlightHoveredSector(bool highlight = true)
        {
            Vector2 selectedCell = mouseToGrid.HoveredCell;
            //If nothing behind the pointer or out of the grid, return
            if (!MouseToGrid.IsValidCoordinates(selectedCell))
            {
                return;
            }
            HighlightSector((int)selectedCell.x, (int)selectedCell.y, highlight);
        }

        /// <summary>
        /// Resolves the cell to a sector id; empty cells do nothing.
        /// </summary>
        public void HighlightSector(int x, int y, bool highlight)
        {
            Sector sector = Model.GetSector(x, y);
            if (sector == null)
                return;
            HighlightSector(sector.Id, highlight);
        }

        public void HighlightSector(string id, bool highlight)
        {
            sectorsController.Highlight(id, highlight);
        }

        /// <summary>
        /// Clears all room highlights when the pointer is off the grid.
        /// </summary>
        public void HighlightHoveredRoom(bool highlight = true)
        {
            Vector2 selectedCell = mouseToGrid.HoveredCell;
            //If nothing behind the pointer, return
            if (!MouseToGrid.IsValidCoordinates(selectedCell))
            {
                roomsController.DisableHighlight();
                return;
            }
            HighlightRoom((int)selectedCell.x, (int)selectedCell.y, highlight);
        }

        /// <summary>
        /// Hovering an empty cell clears room highlights instead of leaving a stale one.
        /// </summary>
        public void HighlightRoom(int x, int y, bool highlight)
        {
            RoomModel roomModel = Model.GetRoom(x, y);
            if(roomModel != null)
                HighlightRoom(roomModel.Id, highlight);
            else
                roomsController.DisableHighlight();
        }

        public void HighlightRoom(string id, bool highlight)
        {
            roomsController.Highlight(id, highlight);
        }

        /// <summary>
        /// Highlights only the first room whose template matches; later rooms with the same
        /// template are untouched.
        /// </summary>
        public void HighlightRoomByTemplateId(string templateId, bool highlight)
        {
            foreach (RoomModel roomModel in Model)
            {
                if (roomModel.Template.id == templateId)
                {
                    roomsController.Highlight(roomModel.Id, highlight);
                    return;
                }
            }
        }

        public void DisableAllHighlights()
        {
            roomsController.DisableHighlight();
        }
        #endregion

        #region Warehouses plunder logic
        /// <summary>
        /// Expects every plunder-target room to have a view, since the result of FindView is used
        /// directly.
        /// </summary>
        public void SelectWarehouses()
        {
            foreach (RoomModel room in Model)
            {
                if (room.IsPlunderTarget)
                {
                    RoomView roomView = roomsController.FindView(room);
                    roomView.Select();
                }
            }
        }

        public void DeselectWarehouses()
        {
            foreach (RoomModel room in Model)
            {
                if (room.IsPlunderTarget)
                {
                    RoomView roomView = roomsController.FindView(room);
                    roomView.Deselect();
                }
            }
        }

        public void SelectRoomOnMainMenu(RoomModel room)
        {
            // Selection is deferred to a coroutine because the room may not be placed, or
            // management mode not active, yet.
            StartCoroutine(WaitUntilRoomIsPlaced(room));
        }

        /// <summary>
        /// Polls every 0.1 s until the current state is ManagementState and the room is placed,
        /// then shows the contextual widget once with false. timeOut drops by one frame's
        /// Time.deltaTime per pass while each pass waits 0.1 s, so at 60 fps the 3.0 budget lasts
        /// about 180 passes, roughly 18 s.
        /// </summary>
        private IEnumerator WaitUntilRoomIsPlaced(RoomModel room)
        {
            bool end = false;
            float timeOut = 3.0f;

            while(!end && timeOut > 0.0f)
            {
                if(StatesController.CurrentState is ManagementState && room.IsPlaced)
                {
                    end = true;
                    ((ManagementState)StatesController.CurrentState).ShowContextualRoomWidget(room, false);
                }
                    
                timeOut -= Time.deltaTime;
                
                yield return new WaitForSeconds(0.1F);
            }

			yield return null;
        }

        public void UpdateRoomContextualMenu(RoomModel room)
        {
            // Does nothing outside management mode; this path passes true, unlike the deferred
            // path.
            if(StatesController.CurrentState is ManagementState)
                ((ManagementState)StatesController.CurrentState).ShowContextualRoomWidget(room, true);
        }
        #endregion

        #region Spawn Point logic.
        /// <summary>
        /// Teleports to the view's assigned position using the rotation of the first left spawn
        /// point, so at least one left spawn point must exist.
        /// </summary>
        private void MoveToAssignedRoom(CharacterView view, bool teleport = false)
        {

            Vector3 assignedPosition = view.GetAssignedPosition();

            MoveToPoint(view, assignedPosition, leftSpawnPoints[0].localRotation);
        }

        /// <summary>
        /// Keeps the slot the character already holds; otherwise it takes the first free one. With
        /// slots [A, null, null], B gets index 1 and A keeps index 0. It returns false, without
        /// moving the character, when all slots are held by others.
        /// </summary>
        public bool MoveToLeftSpawnPoint(CharacterView view)
        {
            int spawnPointIndex = -1;
            bool isMoving = false;
            spawnPointIndex = _charactersInLeftSpawnPoint.IndexOf(view.Model);
            if (spawnPointIndex == -1)
            {
                for (int i = 0; i < _charactersInLeftSpawnPoint.Count && spawnPointIndex == -1; i++)
                {
                    if (_charactersInLeftSpawnPoint[i] == null)
                    {
                        spawnPointIndex = i;
                    }
                }
            }

            if (spawnPointIndex != -1)
            {
                _charactersInLeftSpawnPoint[spawnPointIndex] = view.Model;
                Transform spawnPoint = leftSpawnPoints[spawnPointIndex];
                MoveToPoint(view, spawnPoint.position, spawnPoint.localRotation);
                isMoving = true;
            }

            return isMoving;
        }

        /// <summary>
        /// Same slot rules as MoveToLeftSpawnPoint, applied to the right side.
        /// </summary>
        public bool MoveToRightSpawnPoint(CharacterView view)
        {
            int spawnPointIndex = -1;
            bool isMoving = false;
            spawnPointIndex = _charactersInRightSpawnPoint.IndexOf(view.Model);
            if (spawnPointIndex == -1)
            {
                for (int i = 0; i < _charactersInRightSpawnPoint.Count && spawnPointIndex == -1; i++)
                {
                    if (_charactersInRightSpawnPoint[i] == null)
                    {
                        spawnPointIndex = i;
                    }
                }
            }

            if (spawnPointIndex != -1)
            {
                _charactersInRightSpawnPoint[spawnPointIndex] = view.Model;
                Transform spawnPoint = rightSpawnPoints[spawnPointIndex];
                MoveToPoint(view, spawnPoint.position, spawnPoint.localRotation);
                isMoving = true;
            }

            return isMoving;
        }

        /// <summary>
        /// Frees the character's slot, checking the left side first; a character holding no slot is
        /// a no-op.
        /// </summary>
        public void CleanSpawnPoint(CharacterView view)
        {
            int spawnPointIndex = -1;
            spawnPointIndex = _charactersInLeftSpawnPoint.IndexOf(view.Model);
            if (spawnPointIndex != -1)
            {
                _charactersInLeftSpawnPoint[spawnPointIndex] = null;
                return;
            }
            spawnPointIndex = _charactersInRightSpawnPoint.IndexOf(view.Model);
            if (spawnPointIndex != -1)
            {
                _charactersInRightSpawnPoint[spawnPointIndex] = null;
                return;
            }
        }

        private void MoveToPoint(CharacterView view, Vector3 pos, Quaternion localRot)
        {
            // All character placement here is an instant teleport, not a walk.
            view.MovementController.Teleport(pos, localRot);
        }
        #endregion

        #region State Machine
        public void EnterManagementMode()
        {
            // Clears the UI stack back to the main menu before switching states.
            _uicontroller.CleanStackToMainMenu();

            StatesController.TransitionTo("Management");
        }

        public void EnterBuildingMode(RoomStaticModel roomTobuild)
        {
            // The target state is configured before the transition so it already has the room when
            // it is entered.
            BuildingState buildingState = StatesController.Find("Building") as BuildingState;
            buildingState.RoomToBuild = roomTobuild;

            StatesController.TransitionTo("Building");
        }

        public void EnterEditMode()
        {
            StatesController.TransitionTo("Edit");
        }

        public void EnterDeployMode()
        {
            StatesController.TransitionTo("Deploy");
        }

        public void EnterBattleMode()
        {
            StatesController.TransitionTo("Battle");
        }

        public void EnterRoomInfoMode(RoomModel roomToShow)
        {
            // When already in RoomInfo, the call is ignored, including the roomToShow passed in.
            if(StatesController.CurrentStateId != "RoomInfo")
            {
                RoomInfoState roomInfoState = StatesController.Find("RoomInfo") as RoomInfoState;
                roomInfoState.RoomToShow = roomToShow;

                StatesController.TransitionTo("RoomInfo");
            }
        }

        public void EnterRoomImprovementsEditMode(RoomModel roomToShow, string targetGagdet = null)
        {
            // Sets the room and target gadget on the state, then transitions to it.
            EditImprovementsState buildImprovementsState = StatesController.Find("EditRoomImprovements") as EditImprovementsState;
            buildImprovementsState.RoomToEdit = roomToShow;
            buildImprovementsState.TargetGagdet = targetGagdet;

            StatesController.TransitionTo("EditRoomImprovements");
        }

        public void EnterRoomImprovementsBuildMode(RoomModel roomToShow, string targetGadget, bool shouldBuildInstantly = false)
        {
            // Sets the room, gadget and instant-build flag on the state, then transitions to it.
            BuildImprovementsState buildImprovementsState = StatesController.Find("BuildRoomImprovements") as BuildImprovementsState;
            buildImprovementsState.RoomToEdit = roomToShow;
            buildImprovementsState.TargetGadget = targetGadget;
            buildImprovementsState.ShouldBuildInstantly = shouldBuildInstantly;

            StatesController.TransitionTo("BuildRoomImprovements");
        }

        public void EnterHordeEvent()
        {
            StatesController.TransitionTo("HordeEvent");
        }
        #endregion

        #region Improvement logic
        /// <summary>
        /// Turns on improvement colliders on every existing room view; rooms without a view are
        /// skipped.
        /// </summary>
        public void InitializeImprovementsForBattle()
        {
            foreach(RoomModel roomModel in Model)
            {
                RoomView roomView = roomsController.FindView(roomModel);
                if(roomView != null)
                {
                    roomView.ActivateImprovementColliders();
                }
            }
        }

        /// <summary>
        /// Iterates Model.RoomList instead of enumerating the model directly, skipping rooms that
        /// have no view.
        /// </summary>
        public void ShowBuildingInProgressVisuals()
        {
            foreach(RoomModel roomModel in Model.RoomList)
            {
                RoomView roomView = roomsController.FindView(roomModel);
                if(roomView == null)
                    continue;

                roomView.ShowBuildingInProgressVisuals();
            }
        }

        public void HideBuildingInProgressVisuals()
        {
            foreach(RoomModel roomModel in Model.RoomList)
            {
                RoomView roomView = roomsController.FindView(roomModel);
                if(roomView == null)
                    continue;
                    
                roomView.HideBuildingInProgressVisuals();
            }
        }

        /// <summary>
        /// Refreshes only the building info of each existing room view.
        /// </summary>
        public void RefreshBuildingInProgressVisuals()
        {
            foreach(RoomModel roomModel in Model.RoomList)
            {
                RoomView roomView = roomsController.FindView(roomModel);
                if(roomView == null)
                    continue;

                roomView.RefreshBuildingInfo();
            }
        }
        #endregion

        public void ForceDeselectPreviousRoom()
        {
            ManagementState managementState = StatesController.Find("Management") as ManagementState;
            // The assertion returns true when the state is missing; an error is reported and
            // nothing is deselected.
            if(_assertionSystem.IsEqual(null, managementState, $"StatesController did not find a state with the id 'Management'", EErrorMode.ERROR))
            {
                return;
            }
            managementState.ForceDeselectPreviousRoom();
        }

        public void LockNavigation()
        {
            // Only acts while management mode is current; otherwise it does nothing.
            if(StatesController.CurrentState is ManagementState)
                ((ManagementState)StatesController.CurrentState).LockNavigation();
        }

        public void UnlockNavigation()
        {
            if(StatesController.CurrentState is ManagementState)
                ((ManagementState)StatesController.CurrentState).UnlockNavigation();
        }
    }

}
