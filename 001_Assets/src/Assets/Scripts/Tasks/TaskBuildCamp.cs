/*
 * Builds a base camp for either the local player or the battle opponent and lays out its
 * characters and rooms. DoStart creates the camp from the "default_base_camp" template, picks the
 * faction and data source from _shouldUseOpponentData, and starts a coroutine. The coroutine waits
 * for the pathfinder grid, adds characters, places rooms, refreshes underground, connectivity and
 * props, and configures the grid. It completes the task only after every room reports ready, so
 * the task spans several frames.
 */
using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using zaltanix.corebase.user;
using zaltanix.taskmanager;
using zaltanix.utils;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Tasks
{
    public class TaskBuildCamp : Task
    {
        [SerializeField]
        private bool _shouldUseOpponentData;

        [Inject(Id = "localplayer")]
        protected GameDynamicModel _gameDynamicModel;

        [Inject]
        private GameStaticModel _gameStaticModel;

        [Inject]
        protected BaseCampController _baseCampController;

        [Inject]
        protected IWarehouse<RoomModel> _roomsWarehouse;

        [Inject]
        protected IWarehouse<RoomImprovement> _improvementsWarehouse;

        [Inject]
        private PathfinderController _pathfinderController;

        [Inject]
        protected SectorController _sectorController;

        [Inject]
        protected IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;

        [Inject]
        protected DiContainer _zenject;

        [Inject]
        private IWarehouse<Enemy> _enemyWarehouse;

        [Inject(Id = "localplayer")]
        public UserModel player;

        [Inject(Id = "player")]
        private Faction _playerFaction;

        [Inject(Id = "rival")]
        private Faction _rivalFaction;

        [Inject]
        private BaseCamp.Factory _baseCampFactory;

        /// <summary>
        /// Static, so the counter is shared by every instance: successive builds get ids
        /// "test_basecamp_data_0", "test_basecamp_data_1" and so on.
        /// </summary>
        private static int _count = 0;
        private BaseCamp _baseCamp;

        protected override void DoStart()
        {
            var staticModel = _gameStaticModel.GetBaseCamp("default_base_camp");
            // The width is forced to 16 before the camp is created from this template.
            staticModel.width = 16;
            var dynamicModel = new BaseCampDynamicModel
            {
                id = "test_basecamp_data_" + _count++,
                templateId = "test_basecamp_template",
            };
            _baseCamp = _baseCampFactory.Create(staticModel, dynamicModel);

            // Opponent data comes from the resolved Battle and gets the rival faction; otherwise
            // the local player's own model and faction are used.
            if (_shouldUseOpponentData)
            {
                var battle = _zenject.Resolve<Battle>();
                _baseCamp.Faction = _rivalFaction;
                StartCoroutine(CreateRooms(_baseCamp, battle.opponent));
            }
            else
            {
                _baseCamp.Faction = _playerFaction;
                StartCoroutine(CreateRooms(_baseCamp, _gameDynamicModel));
            }
        }

        private IEnumerator CreateRooms(BaseCamp baseCamp, GameDynamicModel gameDynamicModel)
        {
            // Checked once per frame until the pathfinder has built its grid; nothing below runs
            // before then.
            while (!_pathfinderController.IsGridCreated)
            {
                yield return null;
            }

            foreach (var characterId in gameDynamicModel.Characters)
            {
                // A character missing from the warehouse is logged and skipped, and the build
                // continues without it.
                var character = _charactersWarehouse.Find(characterId) as Character;
                if (character == null)
                {
                    Debug.LogError($"Missing fachade model for character with id {characterId}. Make sure the warehouse is filled with fachade models before using it.");
                    continue;
                }

                // References are resolved before the faction and AssignedRoom are read.
                _charactersWarehouse.ResolveReferences(character);

                character.Faction = baseCamp.Faction;

                var characterHasAssignedRoom = character.AssignedRoom != null;
                var isPlayerBaseCampOrOpponentHasOwnSpawnedCharacters = !_shouldUseOpponentData;
                // For the player's camp every character is added; for an opponent only characters
                // with an assigned room are added.
                var canSpawnCharacter = characterHasAssignedRoom || isPlayerBaseCampOrOpponentHasOwnSpawnedCharacters;
                if (canSpawnCharacter)
                {
                    baseCamp.Characters.Add(character);
                }
            }

            // Underground setup and Show run once with only characters, and again after rooms are
            // placed.
            _baseCampController.InitializeUnderground(_baseCamp);
            _baseCampController.Show(_baseCamp);

            // MARK: Rooms
            foreach (var roomId in gameDynamicModel.Rooms)
            {
                var dynamicModel = gameDynamicModel.rooms[roomId];
                // The room is looked up by the id from its dynamic model; an id with no room in
                // the warehouse is skipped silently.
                var room = _roomsWarehouse.Find(dynamicModel.id);
                if (room != null)
                {
                    room.Faction = baseCamp.Faction;
                    // Each room goes to its own stored X and Y, after taking the camp's faction.
                    _baseCampController.PlaceRoom(_baseCamp, room, room.X, room.Y);
                }
            }

            _baseCampController.InitializeUnderground(_baseCamp);
            // Connectivity is checked only after every room has been placed.
            _baseCampController.CheckLayoutConnectivity(_baseCamp);

            _baseCampController.Show(_baseCamp);
            _baseCampController.RefreshBaseProps(_baseCamp);

            // The pathfinder grid is reconfigured once the full layout is known.
            _pathfinderController.ConfigureGridAfterRoomsSetting(_pathfinderController.View.Model, baseCamp);

            // Complete is held back until the pathfinder reports every room ready.
            while (!_pathfinderController.AllRoomsReady)
            {
                yield return null;
            }

            Complete();
        }

    }

}
