/*
 * Drives the full-screen menu for the room in roomToShow: its name, its built or
 * under-construction state, a row of character slot widgets and the improvement widgets. ShowMenu
 * snapshots the scene and stops main-camera rendering, which HideMenu turns back on. Slot widgets
 * come from CharacterWidgetViewController, are created in RefreshCharacters and handed back in
 * HideWidgets. Characters whose assignment changes in the assign panel reach OnModifyCharacter and
 * are collected; only when the widgets are hidden are they moved in the base camp and sent to
 * RoomSystem. Refresh callbacks from the panel and the improvement widgets rebuild slots and
 * improvements and update room frames and doors.
 */
using Zaltanix.Zombies.Combat.Definitions;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Combat.Projectiles;
using Zaltanix.Zombies.Controllers.Gacha;
using Zaltanix.Zombies.Controllers.Items;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.UI.Popups.Rooms;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Combat.Projectiles;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Bases;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Items;
using Zaltanix.Zombies.Views.Squads;
using IO.Swagger.Model;
using System.Collections.Generic;
using Zaltanix.Zombies.Coop.Interfaces;
using Zaltanix.Zombies.Controllers.BaseCamps.Views;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Gacha;
using Zaltanix.Zombies.Model.Rooms.Rewards;
using Zaltanix.Zombies.Model.Rooms.Upgrades;
using Zaltanix.Zombies.Systems.Items;
using Zaltanix.Zombies.UI.Popups;
using Zaltanix.Zombies.Views.Gacha;
using Zaltanix.Zombies.Views.Rooms.WorkStations;
using zaltanix.corebase.user;
using DigitalRubyShared;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

namespace Zaltanix.Zombies.UI.Menus
{
	public class RoomMenu : Menu
	{
        #region Fields

        public TextMeshProUGUI nameText;
        public TextMeshProUGUI levelTitle;
        public TextMeshProUGUI underConstructionTitle;
        /// <summary>
        /// Index 0 is the leader-slot title, shown only for the main building; index 1 receives the
        /// worker or fighter slots heading, so at least two entries are needed.
        /// </summary>
        public TextMeshProUGUI[] characterSlotsTitles;
        public RectTransform characterSlotsLayout;
        public AssignCharactersRoomWidget assignCharactersWidget;
        public MainImprovementWidget mainImprovementWidget;
        public ImprovementsWidget improvementsWidget;
        /// <summary>
        /// Shown instead of slots when the room has no slots at its maximum level or is still under
        /// construction.
        /// </summary>
        public GameObject noSlotsWidgetObject;
        /// <summary>
        /// Room the menu displays; it must be set before the menu is shown, since ShowMenu checks
        /// it for null only around the name and level titles and uses it directly afterwards.
        /// </summary>
        public RoomModel roomToShow;
        public GameObject EditButton;
        [Inject]
        private BaseCampController _baseCampController;
        [Inject]
        private CharacterWidgetViewController _characterWidgetViewController;
        [Inject]
        private CharactersController _characterController;
        [Inject]
        private SquadController _squadController;
        [Inject]
        private RoomSystem _roomSystem;
        [Inject(Id = "localplayer")]
        private UserModel _user;
        [Inject(Id = "mainCamera")]
        private CameraBoxedZoom _mainCamera;
        [Inject]
        private SnapshotCamera _snapshotCamera;
        /// <summary>
        /// Slot widgets in slot order: widget i shows roomToShow.Characters[i], and in the main
        /// building widget 0 is the leader slot. During a show the list only grows; CleanWidgets
        /// empties it.
        /// </summary>
        private readonly List<CharacterWidgetView> _characterWidgets = new List<CharacterWidgetView>();
        /// <summary>
        /// Characters whose assignment changed while the menu was open, each at most once;
        /// ApplyModifiedCharacters applies and clears them.
        /// </summary>
        private readonly List<Character> _modifiedCharacters = new List<Character>();

        #endregion



        #region Menu methods

        protected override void InitializeMenu()
        {

        }

        /// <summary>
        /// Registers OnRefresh so the main improvement widget can request a full rebuild of this
        /// menu.
        /// </summary>
        private void InitializeMainImprovementWidget()
        {
            mainImprovementWidget.SetRefreshCallback(OnRefresh);
            mainImprovementWidget.Initialize();
        }

        private void RefreshCharacters()
        {
            var characters = roomToShow.Characters;
            // Existing widgets are reused first; a slot past the end of Characters gets null and
            // shows as empty.
            for (var i = 0; i < _characterWidgets.Count; i++)
            {
                Character character = null;
                if (i < characters.Count)
                {
                    character = characters[i];
                }
                var widget = _characterWidgets[i];
                widget.UpdateView(character);
                InitializeCharacterWidget(widget, i);
            }

            // Only a built room (level above -1) gets extra widgets; while it is under
            // construction the no-slots label explains why.
            if (roomToShow.Building.Level > -1)
            {
                // Widgets are made for every slot the room will have at its maximum level, so
                // future slots appear locked. Example: 2 fighter and 1 worker slots at max level,
                // with 1 widget already present, create widgets for indices 1 and 2.
                var charactersTotal = roomToShow.GetFighterSlotsCount(roomToShow.MaxLevel) + roomToShow.GetWorkerSlotsCount(roomToShow.MaxLevel);
                for (var i = _characterWidgets.Count; i < charactersTotal; i++)
                {
                    Character character = null;
                    if (i < characters.Count)
                    {
                        character = characters[i];
                    }
                    var widget = _characterWidgetViewController.Show(character, characterSlotsLayout);
                    _characterWidgets.Add(widget);
                    InitializeCharacterWidget(widget, i);
                }

                if (charactersTotal > 0)
                {
                    noSlotsWidgetObject.SetActive(false);
                }
                else
                {
                    // The label key is set before Localize so the text matches whichever no-slots
                    // case applies.
                    noSlotsWidgetObject.GetComponentInChildren<LocalizedLabel>().key = "UI_ROOM_MENU_NO_SLOTS";
                    noSlotsWidgetObject.GetComponentInChildren<LocalizedLabel>().Localize();
                    noSlotsWidgetObject.SetActive(true);
                }
            }
            else
            {
                noSlotsWidgetObject.GetComponentInChildren<LocalizedLabel>().key = "UI_ROOM_MENU_NO_SLOTS_WHILE_BUILDING";
                noSlotsWidgetObject.GetComponentInChildren<LocalizedLabel>().Localize();
                noSlotsWidgetObject.SetActive(true);
            }
        }

        /// <summary>
        /// Styles one slot widget for its index: leader or normal look, locked or unlocked state,
        /// status visibility and click handling.
        /// </summary>
        private void InitializeCharacterWidget(CharacterWidgetView characterWidget, int index)
        {
            switch (index)
            {
                case 0 when roomToShow.IsMainBuilding:
                    characterWidget.ShowAsLeaderSlot();
                    break;
                default:
                    characterWidget.ShowAsNormalSlot();
                    break;
            }
            // Only an empty slot can be locked; an occupied slot is always unlocked.
            if (characterWidget.Model == null)
            {
                var charactersTotal = roomToShow.CharactersSlotsCount;
                // Empty slots at or past CharactersSlotsCount are locked with the level that opens
                // them. Example: with CharactersSlotsCount 2, empty widget 2 is locked and widget
                // 1 is unlocked.
                if (index >= charactersTotal)
                {
                    int levelRequired;
                    // The fighter slot table is used whenever the room has any fighter slots;
                    // otherwise the worker table is used.
                    if (roomToShow.FighterSlotsCount > 0)
                    {
                        levelRequired = roomToShow.GetLevelRequiredForFighterSlot(index);
                    }
                    else
                    {
                        levelRequired = roomToShow.GetLevelRequiredForWorkerSlot(index);
                    }

                    characterWidget.Lock(levelRequired);
                }
                else
                {
                    characterWidget.Unlock();
                }
            }
            else
            {
                characterWidget.Unlock();
            }
            
            // Status is shown, without its icon, only while the assign panel is open, matching
            // what OnCharacterWidgetViewClick sets.
            if (assignCharactersWidget.IsVisible)
            {
                characterWidget.EnableStatus();
                characterWidget.DisableStatusIcon();
            }
            else
            {
                characterWidget.DisableStatus();
            }
            characterWidget.SetRoom(roomToShow);
            characterWidget.SetClickCallback(OnCharacterWidgetViewClick);
            characterWidget.EnableInteractable();
            characterWidget.DisableLevelProgressWidget();
            characterWidget.DisableNewWidget();
            characterWidget.DeselectNow();
            characterWidget.Enable();

            // During the tutorial each slot is named CharacterSlot plus its index, for example
            // CharacterSlot0, so it can be found by name.
            if (_user.isTutorialRunning)
            {
                characterWidget.name = "CharacterSlot" + index;
            }
        }

        /// <summary>
        /// HideWidgets runs first, so freed views and pending assignments are handled before the
        /// list is emptied.
        /// </summary>
        protected override void CleanMenu()
        {
            HideWidgets();
            CleanWidgets();
        }

        protected override void ShowMenu()
        {
            // Clearing the list makes RefreshCharacters build fresh widgets instead of updating
            // views handed back to the controller on the last hide.
            CleanWidgets();
            _modifiedCharacters.Clear();

            // The snapshot is taken before main-camera rendering stops; HideMenu turns rendering
            // back on.
            _snapshotCamera.TakeSnapshot();
            _mainCamera.DisableRendering();

            if (roomToShow != null)
            {
                // The room template id, upper-cased, is the localization key, and the localized
                // result is upper-cased too.
                nameText.text = LocalizationSystem.Localize(roomToShow.Template.id.ToUpper(), LocalizationSystem.ECategory.Rooms).ToUpper();
                // Level -1 means under construction, so the construction title replaces the level
                // title.
                if (roomToShow.Level == -1)
                {
                    levelTitle.gameObject.SetActive(false);
                    underConstructionTitle.gameObject.SetActive(true);
                }
                else
                {
                    levelTitle.gameObject.SetActive(true);
                    underConstructionTitle.gameObject.SetActive(false);
                }
            }

            // The assign panel is bound to this room and its slot and modification callbacks
            // before the slots are built.
            assignCharactersWidget.SetRoom(roomToShow);
            assignCharactersWidget.SetRefreshSlotCallback(OnRefreshSlot);
            assignCharactersWidget.SetModifyCharacterCallback(OnModifyCharacter);

            if (roomToShow.IsMainBuilding)
            {
                characterSlotsTitles[0].gameObject.SetActive(true);
            }
            else
            {
                characterSlotsTitles[0].gameObject.SetActive(false);
            }

            // A room with worker slots always gets the worker heading, even if it also has fighter
            // slots.
            if (roomToShow.WorkerSlotsCount > 0)
            {
                characterSlotsTitles[1].text = Language.Get("UI_ROOM_MENU_WORKER_SLOTS_TITLE", "UI");
            }
            else if (roomToShow.FighterSlotsCount > 0)
            {
                characterSlotsTitles[1].text = Language.Get("UI_ROOM_MENU_FIGHTER_SLOTS_TITLE", "UI");
            }
            RefreshCharacters();
            assignCharactersWidget.Hide();

            InitializeMainImprovementWidget();
            var room = roomToShow;
            // The edit button is shown only when the room has improvements that can be edited.
            var canBeUpgraded = room.HasEditableImprovements;
            improvementsWidget.UpdateView(roomToShow);
            EditButton.SetActive(canBeUpgraded);
            mainImprovementWidget.Show(roomToShow, false);
        }

        protected override void SubscribeInternal()
        {
            // While subscribed, upgrades made in the improvements widget trigger
            // OnImprovementUpgraded.
            improvementsWidget.OnImprovementUpgraded += OnImprovementUpgraded;
        }

        protected override void UnsubscribeInternal()
        {
            improvementsWidget.OnImprovementUpgraded -= OnImprovementUpgraded;
        }

        protected override void HideMenu()
        {
            HideWidgets();
            _mainCamera.EnableRendering();
        }

        /// <summary>
        /// Closing works from the inside out: first the assign panel (which also resets slot
        /// status), then the improvement info widget, and only then the menu itself.
        /// </summary>
        public override void OnCloseButtonClick()
        {
            if (assignCharactersWidget.IsVisible)
            {
                assignCharactersWidget.Hide();
                OnAssignCharactersWidgetClose();
            }
            else if (improvementsWidget.IsRoomImprovementInfoWidgetVisible())
            {
                improvementsWidget.HideRoomImprovementInfoWidget();
            }
            else
            {
                base.OnCloseButtonClick();
            }
        }

        #endregion



        #region Public methods

        /// <summary>
        /// Returns every slot view to the controller, hides the assign panel and commits pending
        /// assignment changes; CleanWidgets empties the list itself.
        /// </summary>
        public void HideWidgets()
        {
            foreach (var widget in _characterWidgets)
            {
                _characterWidgetViewController.FreeView(widget);
            }
            assignCharactersWidget.Hide();

            ApplyModifiedCharacters();
        }

        #endregion



        #region Private methods

        private void CleanWidgets()
        {
            if (_characterWidgets != null)
            {
                _characterWidgets.Clear();
                improvementsWidget.Clean();
                mainImprovementWidget.Clean();
            }
        }

        /// <summary>
        /// Applies the queued assignment changes to the scene and then sends them to RoomSystem;
        /// this runs on every hide.
        /// </summary>
        private void ApplyModifiedCharacters()
        {
            if (_modifiedCharacters.Count > 0)
            {
                foreach (var character in _modifiedCharacters)
                {
                    var characterView = _characterController.FindView(character);
                    // Characters without a view or movement controller are not moved, but their
                    // ids are still sent below.
                    if (characterView == null || characterView.MovementController == null)
                    {
                        continue;
                    }
                    // A patrolling character is stopped before it is moved.
                    if (characterView.MovementController.IsPatrolling)
                    {
                        characterView.EndPatrol();
                        characterView.MovementController.Stop(true);
                    }
                    // An assigned character is teleported to its assigned position, its spawn
                    // point is freed and its patrol restarts. An unassigned one tries the left
                    // spawn point, then the right, and only if both fail is teleported to a random
                    // x between -1 and 1 at a fixed height and depth.
                    if (character.AssignedRoom != null)
                    {
                        var targetPosition = characterView.GetAssignedPosition();
                        characterView.MovementController.Locomotion.Teleport(targetPosition);
                        _baseCampController.View.CleanSpawnPoint(characterView);
                        characterView.StartPatrol();
                    }
                    else if (!_baseCampController.View.MoveToLeftSpawnPoint(characterView) && !_baseCampController.View.MoveToRightSpawnPoint(characterView))
                    {
                        characterView.MovementController.Teleport(new Vector3(Random.Range(-1f, 1f), 10.6f, -2.5f), Quaternion.identity);
                    }
                }
                // Ids keep list order; for example, characters A and B give [A, B].
                var spawnedCharacters = new string[_modifiedCharacters.Count];
                for (var i = 0; i < _modifiedCharacters.Count; i++)
                {
                    var spawnedCharacter = _modifiedCharacters[i];
                    spawnedCharacters[i] = spawnedCharacter.Id;
                }
                // Rooms with worker slots report workers; every other room reports defenders.
                if (roomToShow.WorkerSlotsCount > 0)
                {
                    _roomSystem.UpdateWorkersAssigment(spawnedCharacters);
                }
                else
                {
                    _roomSystem.UpdateDefendersAssigment(spawnedCharacters);
                }
            }
            _modifiedCharacters.Clear();
        }

        #endregion



        #region Callbacks

        private void OnCharacterWidgetViewClick(CharacterWidgetView widgetView)
        {
            if (assignCharactersWidget == null)
            {
                Debug.LogError("Trying to use am assignCharactersWidget object and its null!");
                return;
            }
            assignCharactersWidget.Initialize();
            // Leader mode applies only to slot 0 of the main building.
            if (roomToShow.IsMainBuilding && widgetView == _characterWidgets[0])
            {
                assignCharactersWidget.EnableLeaderMode();
            }
            else
            {
                assignCharactersWidget.DisableLeaderMode();
            }
            // All slots show status without the icon while the panel is open;
            // OnAssignCharactersWidgetClose turns it off again.
            foreach (var characterWidget in _characterWidgets)
            {
                characterWidget.EnableStatus();
                characterWidget.DisableStatusIcon();
                characterWidget.RefreshStatus();
            }
            assignCharactersWidget.SetCloseCallback(OnAssignCharactersWidgetClose);
            assignCharactersWidget.Show();
        }

        private void OnAssignCharactersWidgetClose()
        {
            foreach (var characterWidget in _characterWidgets)
            {
                characterWidget.DisableStatus();
                characterWidget.RefreshStatus();
            }
        }

        /// <summary>
        /// Called by the assign panel; duplicates are ignored so each character is applied once.
        /// </summary>
        public void OnModifyCharacter(Character character)
        {
            if (!_modifiedCharacters.Contains(character))
            {
                _modifiedCharacters.Add(character);
            }
        }

        /// <summary>
        /// index must be a valid widget index. The selection effect plays only when a character was
        /// added, then the slots and room specs are rebuilt.
        /// </summary>
        public void OnRefreshSlot(int index, bool added)
        {
            if (added)
            {
                _characterWidgets[index].ShowSelectedFx();   
            }
            RefreshCharacters();
            RefreshRoomSpecs();

        }

        public void RefreshRoomSpecs()
        {
            mainImprovementWidget.Refresh(roomToShow, true);
        }

        /// <summary>
        /// Full rebuild used by the main improvement widget and after upgrades: slots, improvement
        /// widgets, edit button, room frames and doors.
        /// </summary>
        public void OnRefresh()
        {
            RefreshCharacters();
            mainImprovementWidget.Clean();
            mainImprovementWidget.Refresh(roomToShow, true);
            
            var room = roomToShow;
            var canBeUpgraded = room.HasEditableImprovements;
            improvementsWidget.Clean();
            improvementsWidget.UpdateView(roomToShow);
            EditButton.SetActive(canBeUpgraded);

            var roomView = _baseCampController.View.GetRoomViewFromGrid(roomToShow.X, roomToShow.Y);
            if (roomView != null)
            {
                roomView.UpdateRoomFrames();
            }
            
            // Doors are updated for every grid cell the room covers. Example: a 2x1 room at (3,5)
            // updates sectors (3,5) and (4,5).
            if (_baseCampController.BaseDoorsSystem != null && roomView != null)
            {
                for (int x = 0; x < roomView.Model.Width; x++)
                {
                    for (int y = 0; y < roomView.Model.Height; y++)
                    {
                        _baseCampController.BaseDoorsSystem.UpdateDoorsInSector(roomView.Model.X + x, roomView.Model.Y + y);
                        
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the main improvement widget, then runs the full OnRefresh.
        /// </summary>
        private void OnImprovementUpgraded(RoomImprovementWidgetView widget)
        {
            mainImprovementWidget.Clean();
            mainImprovementWidget.Refresh(roomToShow, true);
            OnRefresh();
        }

        #endregion
    }
}
