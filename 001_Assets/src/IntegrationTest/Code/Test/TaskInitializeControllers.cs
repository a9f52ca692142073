/*
 * Runs the Initialize method of each injected game controller once, in a fixed sequence, as a
 * single step of the task manager, then marks the step complete. Zenject fills every field through
 * [Inject] before the task starts, so each one needs a binding in the container. The class keeps
 * no state beyond these references. Adding a controller takes both an injected field here and an
 * Initialize call in DoStart.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Connections;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Controllers.Skills;
using Zaltanix.Zombies.Controllers.Obstacles;
using UnityEngine;
using Zenject;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Controllers.Arena;
using Zaltanix.Zombies.Controllers.Quests;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.CombatLog;
using Zaltanix.Zombies.Controllers.Ranking;
using Zaltanix.Zombies.Controllers.Factions;

namespace zaltanix.game.test
{
	public class TaskInitializeControllers : zaltanix.taskmanager.Task
	{
		[Inject]
		private BaseCampController _baseCampController;

		[Inject]
		private RoomController _roomController;

		[Inject]
		private SectorController _sectorController;

		[Inject]
		private ConnectionController _connectionController;

		[Inject]
		private OpenConnectionController _openConnectionController;

        [Inject]
        private WallConnectionController _wallConnectionController;

        [Inject]
        private DoorConnectionController _doorConnectionController;

        [Inject]
        private StairsConnectionController _stairsConnectionController;

		[Inject]
		private PathfinderController _pathfindingController;

		[Inject]
		private CharactersController _characterController;

		[Inject]
		private SquadController _squadController;

		[Inject]
		private SkillController _skillController;
		
		[Inject]
		private DoorObstaclesController _doorObstaclesController;

		[Inject]
		private RoomEditorController _roomEditorController;

		[Inject]
		private RoomBuilderController _roomBuilderController;

		/// <summary>
		/// Referenced by full name because its namespace is not among the using directives above.
		/// </summary>
		[Inject]
		private Zaltanix.Zombies.Controllers.Projectiles.ProjectilesController _projectilesController;

		[Inject]
		private CharacterWidgetViewController _characterWidgetViewController;

		[Inject]
		private RoomImprovementsController _improvementsController;

		[Inject]
		private ZombieModelsController _zombieModelsController;

		[Inject]
		private WeaponController _weaponsController;

		[Inject]
		private ArenaController _arenaController;

		[Inject]
		private ArenaRewardsController _arenaRewardsController;

		[Inject]
		private RoomBuildingInfoController _roomBuildingInfoController;

		[Inject]
		private QuestController _questController;

		[Inject]
		private BattleEntityInfoController _battleEntityInfoController;

		[Inject]
		private CombatLogEntryController _combatLogEntryController;

		[Inject]
		private CombatLogEntryCharacterController _combatLogEntryCharacterController;

		[Inject]
		private RankingViewController _rankingController;

		[Inject]
		private FactionsController _factionsController;

		[Inject]
		private RoomImprovementViewController _roomImprovementViewController;

		[Inject]
		private RoomButtonController _roomButtonController;

		/// <summary>
		/// Called by the task framework when the task starts. It does all its work synchronously
		/// and finishes the task within the same call.
		/// </summary>
		protected override void DoStart()
		{
			// Set before any controller runs, so the flag is already in place even if one of the
			// Initialize calls below throws.
			dontRunAgain = true;
			// The order is fixed, for example battle entity info first and weapons before
			// characters. Moving a call changes which controllers are already initialized when it
			// runs, so check what a controller uses before reordering.
			_battleEntityInfoController.Initialize();
			_baseCampController.Initialize();
			_roomController.Initialize();
			_sectorController.Initialize();
			_connectionController.Initialize();
			_openConnectionController.Initialize();
			_wallConnectionController.Initialize();
			_doorConnectionController.Initialize();
			_stairsConnectionController.Initialize();
			_pathfindingController.Initialize();
			_weaponsController.Initialize();
			_characterController.Initialize();
			_squadController.Initialize();
			_skillController.Initialize();
			_doorObstaclesController.Initialize();
			_roomEditorController.Initialize();
			_roomBuilderController.Initialize();
			_projectilesController.Initialize();
			_characterWidgetViewController.Initialize();
			_improvementsController.Initialize();
			_zombieModelsController.Initialize();
			_arenaController.Initialize();
			_arenaRewardsController.Initialize();
            _roomBuildingInfoController.Initialize();
            _questController.Initialize();
			_combatLogEntryController.Initialize();
			_combatLogEntryCharacterController.Initialize();
			_rankingController.Initialize();
			_factionsController.Initialize();
			_roomImprovementViewController.Initialize();
            _roomButtonController.Initialize();

            // Reached only after every Initialize call above has returned. An exception from any
            // of them leaves the task unfinished.
            Complete();
		}
	}
}
