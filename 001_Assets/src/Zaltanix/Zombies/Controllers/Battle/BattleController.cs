/*
 * Runs a single battle from a MonoBehaviour. Initialize resolves the Battle model from the
 * container and prepares the goals, the list of plunder targets, the opponent leader and the fog
 * of war. StartBattle loads the duration and starts the clock paused. Update counts the time down
 * while the battle is started, unfinished and unpaused, and ends the battle at zero outside the
 * tutorial arena. Reported deaths and goal progress decide when EndBattle runs. EndBattle fixes
 * the result from the primary goals and marks the battle finished, and it does so only once.
 * Entering a room lifts that room's fog of war.
 */
using zaltanix.corebase.user;
using zaltanix.kernel;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Assets.Scripts.Zombies.Warehouses;
using Zaltanix.Zombies.Calls.BattleService.Calls;
using Zaltanix.Zombies.Constants;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.PVPMap;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Data.CallParameters;
using Zaltanix.Zombies.Messaging.Battle;
using Zaltanix.Zombies.Model.Buildings;
using Zaltanix.Zombies.Model.Buildings.Components;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Config;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Model.PVPMaps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Schemas;
using Zaltanix.Zombies.Schemas.Defenses.Components;
using Zaltanix.Zombies.Scripts.Commons;
using Zaltanix.Zombies.States;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.EnemySystems;
using Zaltanix.Zombies.Utils.Properties;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Warehouses;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Battle
{
    public class BattleController : MonoBehaviour
    {
        [Inject]
        private IMessageBus _messageBus;
        [Inject]
        private BaseCampController _baseCampController;
        [Inject]
        private DiContainer _zenject;
        [Inject]
        private BattleGoalController _battleGoalController;
        [Inject]
        private CharactersWarehouse _charactersWarehouse;
        [Inject(Id = "localplayer")]
        private Game.GameDynamicModel _gameDynamicModel;
        [Inject]
        Game.GameStaticModel _gameStaticModel;
        [Inject]
        private RoomController _roomController;
        [Inject]
        private IWarehouse<RoomModel> _roomWarehouse;
        [Inject]
        private IWarehouse<Enemy> _enemiesWarehouse;
        [Inject]
        private BattleSystem _battleSystem;
        [Inject]
        private RestartManager _restartManager;
        [Inject(Id = "localplayer")]
        private UserModel _user;
        [Inject]
        private IEnemyProvider _enemyProvider;
        [Inject]
        private StatesController _statesController;

        /// <summary>
        /// Defaults to true. While it is true, the timer reaching zero never ends the battle.
        /// </summary>
        public bool IsTutorialArena = true;


        public Model.Combat.Battle Battle
        {
            get; private set;
        }

        /// <summary>
        /// Battle has to be resolved first, because every step after it reads Battle. The goal
        /// controller resolves its own Battle from the container in its Initialize.
        /// </summary>
        public void Initialize()
        {
            Battle = _zenject.Resolve<Model.Combat.Battle>();
            _battleGoalController.Initialize();
            InitializeWarehousesList();
            InitializeOpponentLeader();
            InitializeFogOfWar();

            _baseCampController.View.InitializeImprovementsForBattle();
        }

        /// <summary>
        /// Requires Initialize to have set Battle. The battle starts paused, so the clock in Update
        /// stays still until UnpauseGame is called. The inactivity check stays off for the battle
        /// and is turned back on in EndBattle.
        /// </summary>
        public void StartBattle()
        {
            ConfigurationStaticModel config = (ConfigurationStaticModel)_gameStaticModel.GetConfiguration();
            Battle.timeLeft.Value = config.battle_duration;
            Battle.started.Value = true;
            Battle.Paused = true; // hold start
            _restartManager.isInactivityCheckDisabled = true;
        }

        public bool IsBattleFinished()
        {
            return Battle.finished.Value;
        }

        /// <summary>
        /// Victory is decided only by the primary goals at the moment this runs. A battle ended by
        /// squad death or by timeout can therefore still be a victory if those goals were already
        /// met.
        /// </summary>
        public void EndBattle()
        {
            if(Battle.finished.Value) // Must be called only once
                return;
            
            Enemy opponent = _enemiesWarehouse.Find(Battle.opponentId);
            _enemyProvider.RegisterBattleWith(opponent);

            // In PVP, ending while still in the Deploy state asks the battle system to cancel the
            // attack. Both callbacks are empty.
            if(_statesController.CurrentStateId == "Deploy"
               && Battle.gameMode == Model.Combat.Battle.GAME_MODE.PVP)
            {
                _battleSystem.CancelAttack(Battle.opponentId, OnCancelAttackSuccess, OnCancelAttackError);
            }

            var victory = _battleGoalController.ArePrimaryGoalsCompleted();
            if (victory)
            {
                Battle.result.Value = Model.Combat.Battle.BATTLE_RESULT.VICTORY;
            }
            else
            {
                Battle.result.Value = Model.Combat.Battle.BATTLE_RESULT.DEFEAT;
            }
            Battle.finished.Value = true;

            Battle.Paused = true;

            _restartManager.isInactivityCheckDisabled = false;
        }
        private void OnCancelAttackSuccess(CallCancelAttack call)
        {
            
        }
        private void OnCancelAttackError()
        {
        }

        /// <summary>
        /// This method only ever raises the result to victory and never writes a defeat. The battle
        /// ends here only once the secondary goals are also done. In PVE both goal sets test the
        /// same plunder condition, so reaching victory there ends the battle at once.
        /// </summary>
        public void UpdateBattleResult()
        {
            if (_battleGoalController.ArePrimaryGoalsCompleted())
            {
                Battle.result.Value = Model.Combat.Battle.BATTLE_RESULT.VICTORY;
                if (_battleGoalController.AreSecondaryGoalsCompleted())
                {
                    EndBattle();
                }
            }
        }

        /// <summary>
        /// A death in the local squad ends the battle only when the whole squad is down. Any other
        /// death may complete the primary goals, for example the opponent leader dying in PVP.
        /// </summary>
        public void OnCharacterDead(string characterId)
        {
            if (Battle == null)
            {
                Debug.LogWarning("Battle is null, check if this is intended");
                return;
            }
            if (Battle.localPlayerSquad.IsCharacterInSquad(characterId))
            {
                if (IsLocalPlayerSquadDead())
                {
                    EndBattle();
                }
            }
            else
            {
                UpdateBattleResult();
            }
        }

        private void OnLocalPlayerCharacterDead(string characterId)
        {
            
        }

        /// <summary>
        /// Sorts the current base's plunder targets into fake and real warehouses. Only the real
        /// list is cleared first. The fake list is kept as it is and only guarded against
        /// duplicates.
        /// </summary>
        private void InitializeWarehousesList()
        {
            Battle.warehouses.Clear();
            var baseModelEnumerator = _baseCampController.View.Model.GetEnumerator();

            while (baseModelEnumerator.MoveNext())
            {
                RoomModel roomModel = baseModelEnumerator.Current;
                if (roomModel != null)
                {
                    if (roomModel.IsPlunderTarget)
                    {
                        if (roomModel.IsFakeRoom)
                        {
                            if (!Battle.fakeWarehouses.Contains(roomModel))
                                Battle.fakeWarehouses.Add(roomModel);
                        }
                        else
                        {
                            if (!Battle.warehouses.Contains(roomModel))
                                Battle.warehouses.Add(roomModel);
                        }
 
                    }
                }
            }
        }

        /// <summary>
        /// Outside PVE, the leader is the first fighter of the opponent's headquarters room, looked
        /// up by the prefixed opponent id. If no leader is set, the goal controller treats the PVP
        /// primary goal as completed.
        /// </summary>
        private void InitializeOpponentLeader()
        {
            Game.GameDynamicModel opponent = Battle.opponent;
            RoomModel hqRoom =  _roomWarehouse.Find("headquarters-" + Battle.opponentId);
            if(Battle.gameMode != Model.Combat.Battle.GAME_MODE.PVE)
            {
                var leader = hqRoom.GetFighter(0);
                Battle.opponentLeader = leader;
            }
        }

        /// <summary>
        /// Hides the defenses of every room in the camp that has a view. Rooms are revealed one at
        /// a time through EnterRoom.
        /// </summary>
        private void InitializeFogOfWar()
        {
            BaseCamp baseCamp = _baseCampController.View.Model;
            foreach (RoomModel room in baseCamp)
            {
                EnableRoomFogOfWar(room);
            }
        }

        /// <summary>
        /// Reveals a room the first time it is entered, matching rooms by Id. A room already in
        /// discoveredRooms returns early without being revealed again. When there is no Battle, the
        /// room is still revealed but is not recorded.
        /// </summary>
        public void EnterRoom(RoomModel room)
        {
            if(Battle != null)
            {
                foreach (RoomModel roomModel in Battle.discoveredRooms)
                {
                    if(roomModel.Id == room.Id)
                    {
                        return;
                    }
                }
                Battle.discoveredRooms.Add(room);
            }
            DisableRoomFogOfWar(room);
        }

        void EnableRoomFogOfWar(RoomModel room)
        {
            RoomView roomView = _roomController.FindView(room);
            if (roomView != null)
            {
                roomView.SetDefensesAsInvisible();
            }
        }

        void DisableRoomFogOfWar(RoomModel room)
        {
            RoomView roomView = _roomController.FindView(room);
            if (roomView != null)
            {
                roomView.SetDefensesAsVisible();
            }
        }


        /// <summary>
        /// Empty slots are skipped, so a squad with no living character counts as dead, including a
        /// squad whose slots are all empty.
        /// </summary>
        private bool IsLocalPlayerSquadDead()
        {
            Squad squad = Battle.localPlayerSquad;
            foreach (var character in squad.Characters)
            {
                if (character == null)
                {
                    continue;
                }

                if (!character.IsDead)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The remaining time is clamped at zero. For example, 0.01 seconds left and a 0.016-second
        /// frame give 0, and the battle ends in that same frame.
        /// </summary>
        void Update()
        {
            if (Battle == null)
                return;

            if(Battle.started.Value && !Battle.finished.Value && !Battle.Paused)
            {
                Battle.timeLeft.Value = Mathf.Max(Battle.timeLeft.Value - Time.deltaTime, 0);
                if(Battle.timeLeft.Value == 0 && !IsTutorialArena)
                {
                    EndBattle();
                }
            }
        }

        /// <summary>
        /// Removes the opponent's data from the warehouses. Battle must be set.
        /// </summary>
        public void FreeRivalData()
        {
            Battle.opponent.RemoveFromWarehouses();
        }

        /// <summary>
        /// Pausing and unpausing do nothing when there is no Battle, and IsBattlePaused then
        /// reports false.
        /// </summary>
        public void PauseGame()
        {
            if(Battle != null)
            {
                Battle.Paused = true;
            }
        }

        public void UnpauseGame()
        {
            if (Battle != null)
            {
                Battle.Paused = false;
            }
        }

        public bool IsBattlePaused()
        {
            if (Battle != null)
            {
                return Battle.Paused;
            }
            return false;
        }


        /// <summary>
        /// Clears the plundered flag on real warehouses only. Fake warehouses are left as they are.
        /// </summary>
        public void ResetWarehouses()
        {
            for (int i = 0; i < Battle.warehouses.Count; i++)
            {
                RoomModel warehouse = Battle.warehouses[i];
                warehouse.hasBeenPlundered = false;
            }
        }

        /// <summary>
        /// Returns the plunderable amount recorded for a warehouse id. If the id is unknown, it
        /// logs an error and returns 0.
        /// </summary>
        public int GetWarehouseMaterialAmount(string warehouseId)
        {
            if (!Battle.plunderables.ContainsKey(warehouseId))
            {
                Debug.LogError("The warehouseId " + warehouseId + " doesn't exixt in _battle.plunderables!");
                return 0;
            }
            return Battle.plunderables[warehouseId];
        }

    }
}
