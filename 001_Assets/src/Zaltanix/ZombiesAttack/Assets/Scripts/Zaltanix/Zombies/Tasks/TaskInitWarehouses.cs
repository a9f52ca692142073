/*
 * Builds the runtime model objects for one player and registers them in typed warehouses, pairing
 * each entry of a player's dynamic state with its template from the static game model. DoStart
 * chooses the source. In local mode it reads the injected local player model and first empties
 * most warehouses. When _shouldUseOpponentData is set, it reads the opponent held by the resolved
 * Battle and clears nothing. InitWarehouses then fills the warehouses in a fixed order, because
 * later steps read earlier ones: inventories are handed the item warehouse, and characters look up
 * their inventories by id. Afterwards the sales, clan and horde-event systems are told to refresh.
 */
using System;
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.taskmanager;
using Zaltanix.Frameworks.Clans.Systems;
using Zaltanix.Frameworks.CombatLog.Model;
using Zaltanix.Game;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Enemies;
using Zaltanix.Zombies.Model.Resources;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Core.Game.Funnel;
using zaltanix.inapp;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zenject;
using UnityEngine;


namespace Zaltanix.Zombies.Tasks {

	public class TaskInitWarehouses : Task {
		#region Fields

		/// <summary>
		/// Inspector switch for the opponent mode. When true, DoStart reads the Battle opponent and
		/// clears no warehouses, and InitWarehouses also skips rebuilding skills.
		/// </summary>
		[SerializeField]
		private bool _shouldUseOpponentData;
		
		/// <summary>
		/// The local player's dynamic model, bound under the "localplayer" id. DoStart passes it to
		/// InitWarehouses only when the opponent flag is off.
		/// </summary>
		[Inject(Id = "localplayer")]
		private GameDynamicModel _gameDynamicModel;

		[Inject]
		private GameStaticModel _gameStaticModel;

		[Inject]
		private IWarehouse<Building> _buildingWarehouse;

		[Inject]
		private IWarehouse<zaltanix.core.model.character.Character> _characterWarehouse;

		[Inject]
		private IWarehouse<RoomImprovement> _roomImprovementsWarehouse;

		[Inject]
		private IWarehouse<RoomModel> _roomsWarehouse;
		
		[Inject]
		private IWarehouse<Item> _itemWarehouse;
		
		[Inject]
		private IWarehouse<Inventory> _inventoryWarehouse;
		
		[Inject]
		private IWarehouse<zaltanix.corebase.Player> _playerWarehouse;
		
		[Inject]
		private IWarehouse<Squad> _squadWarehouse;

		[Inject]
		private IWarehouse<Skill> _skillsWarehouse;
		
		[Inject]
		private IWarehouse<Enemy> _enemyWarehouse;

		[Inject]
		private IWarehouse<Zaltanix.Core.Game.Arenas.Arena> _arenasWarehouse;
		
		[Inject]
		private IWarehouse<Zaltanix.Core.Game.Base.Model.Progress.Progress> _progressWarehouse;
		
		[Inject]
		private IWarehouse<Zaltanix.Zombies.Model.Resources.Resource> _resourcesWarehouse;

		[Inject]
		private IWarehouse<Zaltanix.Core.Game.Base.Model.Quests.Quest> _questsWarehouse;

		[Inject]
		private IWarehouse<Zaltanix.Core.Game.Base.Model.Quests.QuestGroup> _questsGroupsWarehouse;
		
		[Inject]
		private IWarehouse<IIncrementalSale> _incrementalSalesWarehouse;
		
		[Inject]
		private IWarehouse<ICombatLogEntry> _combatLogEntryWarehouse;

		[Inject]
		private IncrementalSaleFactory _incrementalSaleFactory;
		
		[Inject]
		private ISalesSystem _salesSystem;

		[Inject]
		private IWarehouse<ISeason> _seasonsWarehouse;
		
		[Inject]
		private IWarehouse<ISeasonReward> _seasonRewardsWarehouse;

		/// <summary>
		/// Both this field and _container are DiContainer injections. This one resolves Battle,
		/// Inventory, Player and Building, while _container resolves Item and injects into each new
		/// Character.
		/// </summary>
		[Inject]
		private DiContainer _zenject;

		[Inject]
		private UserModel _userModel;

		[Inject]
		private RoomImprovement.Factory _roomImprovementFactory;
		
		[Inject]
		private RoomModel.Factory _roomFactory;
		
		[Inject]
		private RoomModel.CopyFactory _roomCopyFactory;

		[Inject]
		private CombatLogEntryFactory _combatLogEntryFactory;

        [Inject]
        private ClanSystem _clanSystem;

		[Inject]
		private HordeEventSystem _hordeEventSystem;

		[Inject]
		private DiContainer _container;

		[Inject]
		private Zaltanix.Zombies.Model.Items.Item.Factory _itemFactory;
		
		[Inject]
		private SeasonFactory _seasonFactory;

		[Inject]
		private SeasonRewardFactory _seasonRewardFactory;

		[Inject]
		private IFunnelSystem _funnelSystem;

		#endregion

		#region Task

		/// <summary>
		/// Runs synchronously and calls Complete at the end, so the next task sees fully populated
		/// warehouses.
		/// </summary>
		protected override void DoStart() {
			// Clearing happens only in local mode. The quest and quest-group warehouses are not
			// cleared here; InitializeQuests and InitializeGroupQuests clear them on every call.
			if (!_shouldUseOpponentData) {
				_buildingWarehouse.Clear();
				_characterWarehouse.Clear();
				_inventoryWarehouse.Clear();
				_itemWarehouse.Clear();
				_playerWarehouse.Clear();
				_roomsWarehouse.Clear();
				_roomImprovementsWarehouse.Clear();
				_squadWarehouse.Clear();
				_skillsWarehouse.Clear();
				_enemyWarehouse.Clear();
				_arenasWarehouse.Clear();
				_resourcesWarehouse.Clear();
				_seasonsWarehouse.Clear();
				_seasonRewardsWarehouse.Clear();
				_combatLogEntryWarehouse.Clear();
			}
			
			if (_shouldUseOpponentData) {
				// Battle is resolved from the container on each run, and its opponent field
				// supplies the model to load.
				Battle battle = _zenject.Resolve<Battle>();
				InitWarehouses(battle.opponent);
			} else {
				InitWarehouses(_gameDynamicModel);	
			}
			
			// Horde-event data is refreshed only after every warehouse has been filled.
			_hordeEventSystem.RefreshWarehouses();
			
			Complete();
		}

		public void InitWarehouses(GameDynamicModel gameDynamicModel) {
			// Tags GameAnalytics custom dimension 01 with the funnel id, but only when the SDK
			// settings list no values for that dimension and the funnel system reports a funnel.
			if (GameAnalyticsSDK.GameAnalytics.SettingsGA.CustomDimensions01.Count == 0 && _funnelSystem.HasFunnel) {
				GameAnalyticsSDK.GameAnalytics.SetCustomDimension01(_funnelSystem.FunnelId);
			}
			
			// Progress, buildings, resources, quests, quest groups and incremental sales have no
			// dependency on the loops below. Resources come from the static model alone.
			InitProgressWarehouse(gameDynamicModel);
			InitBuildingsWarehouse(gameDynamicModel);
			InitResourcesWarehouse(_gameStaticModel);
			InitializeQuests(gameDynamicModel);
			InitializeGroupQuests(gameDynamicModel);
			InitializeIncrementalSales(gameDynamicModel);
			
			// An item whose templateId has no static entry is skipped silently. Later lookups of
			// that id in the item warehouse will therefore not find it.
			foreach (string itemId in gameDynamicModel.Items) {
				ItemDynamicModel itemDynamicModel = gameDynamicModel.GetItem(itemId);
				ItemStaticModel itemStaticModel = _gameStaticModel.GetItem(itemDynamicModel.templateId);
				if (itemStaticModel == null) continue;

				Item item = _container.Resolve<Item>();
				item.Init(itemStaticModel, itemDynamicModel);
				_itemWarehouse.RegisterAndResolve(itemId, item);
			}
			
			// Inventories must come after items, because Init receives the already filled item
			// warehouse together with the dynamic model.
			foreach (string inventoryId in gameDynamicModel.Inventories) {
				InventoryDynamicModel inventoryDynamicModel = gameDynamicModel.GetInventory(inventoryId);
				InventoryStaticModel inventoryStaticModel = _gameStaticModel.GetInventory(inventoryDynamicModel.templateId);
				if (inventoryStaticModel == null) continue;
				
				Inventory inventory = _zenject.Resolve<Inventory>();
				inventory.Init(inventoryStaticModel, inventoryDynamicModel, _itemWarehouse, gameDynamicModel);
				_inventoryWarehouse.RegisterAndResolve(inventoryId, inventory);
			}

			// Skills are built from the static model only in local mode. In opponent mode the
			// skills warehouse keeps whatever it held before.
			if (!_shouldUseOpponentData) {
				// Skills
				foreach (string skillId in _gameStaticModel.Skills) {
					SkillStaticModel staticSkill = _gameStaticModel.GetSkill(skillId);

					if (staticSkill == null) {
						continue;
					}

					Skill skill = new Skill(staticSkill);
					_skillsWarehouse.RegisterAndResolve(skillId, skill);
				}
			}
			
			// Characters
			foreach (string characterId in gameDynamicModel.Characters) {
				// The "as" cast yields null for any other model type, and InitCharacter returns
				// early on null.
				CharacterDynamicModel characterDynamicModel = gameDynamicModel.GetCharacter(characterId) as CharacterDynamicModel;

				InitCharacter(characterDynamicModel);
			}
			
			// The main character is built in addition to the Characters list and is registered
			// under its own dynamic id.
			InitCharacter(gameDynamicModel.GetMainCharacter() as CharacterDynamicModel);

			// Character references are resolved once here, after every character and the main
			// character have been registered.
			_characterWarehouse.ResolveAllReferences();
			
			// Players
			foreach (string playerId in gameDynamicModel.Players) {
				PlayerDynamicModel playerDynamicModel = gameDynamicModel.GetPlayer(playerId);

				zaltanix.corebase.Player player = _zenject.Resolve<zaltanix.corebase.Player>();
				player.Init(playerDynamicModel);
				// Players use plain Register, and their references are resolved in one pass after
				// the loop.
				_playerWarehouse.Register(playerId, player);
			}

			_playerWarehouse.ResolveAllReferences();
			
			//Improvements
			foreach (string propertyId in gameDynamicModel.Improvements) {
				RoomImprovementDynamicModel dynamicModel = gameDynamicModel.GetRoomImprovement(propertyId);
				RoomImprovementStaticModel staticModel = _gameStaticModel.GetRoomImprovement(dynamicModel.templateId);

				if (staticModel == null) continue;

				RoomImprovement roomImprovement = _roomImprovementFactory.Create(staticModel, dynamicModel);

				_roomImprovementsWarehouse.RegisterAndResolve(propertyId, roomImprovement);
			}

			// Room and character references are resolved again once the improvements exist. This
			// happens before the rooms themselves are created below.
			_roomsWarehouse.ResolveAllReferences();
			_characterWarehouse.ResolveAllReferences();

			// Room
			foreach (string roomId in gameDynamicModel.Rooms) {
				RoomDynamicModel roomDynamicModel = gameDynamicModel.GetRoom(roomId);
				RoomStaticModel roomStaticModel = _gameStaticModel.GetRoom(roomDynamicModel.templateId);

				// Rooms whose template is missing are skipped, the same way as items, inventories
				// and improvements.
				if (roomStaticModel == null) continue;

				RoomModel room = _roomFactory.Create(roomStaticModel, roomDynamicModel);

				_roomsWarehouse.RegisterAndResolve(roomId, room);
			}
			
			// Squads
			foreach (string squadId in gameDynamicModel.Squads) {
				SquadDynamicModel squadDynamicModel = gameDynamicModel.GetSquad(squadId);

				// Squads and enemies are built from dynamic data alone. There is no template
				// lookup here, so no entry is skipped.
				Squad squad = new Squad(squadDynamicModel);
				_squadWarehouse.RegisterAndResolve(squadId, squad);
			}
			
			// Enemies
			foreach (string enemyId in gameDynamicModel.Enemies) {
				EnemyDynamicModel enemyDynamicModel = gameDynamicModel.GetEnemy(enemyId);
				Enemy enemy = new Enemy(enemyDynamicModel);
				_enemyWarehouse.RegisterAndResolve(enemyId, enemy);
			}
			
			// Arenas
			foreach (string arenaId in _gameStaticModel.Arenas) {
				// Arenas come from the static model, so they are the same for either player. A
				// template that is not an ArenaStaticModel is skipped by the null check.
				ArenaStaticModel staticModel = _gameStaticModel.GetArena(arenaId) as ArenaStaticModel;

				if (staticModel == null) continue;

				// A Zombies-specific Arena is stored in a warehouse typed for the core Arena.
				Zaltanix.Zombies.Model.Arena.Arena arena = new Zaltanix.Zombies.Model.Arena.Arena(staticModel);
				
				_arenasWarehouse.Register(arenaId, arena);
			}
					
			_arenasWarehouse.ResolveAllReferences();

			// The sales system refreshes after arenas. Incremental sales were already registered
			// at the start.
			_salesSystem.RefreshWarehouses();

			// Season rewards are registered before seasons, and both come from the static model
			// only.
			InitializeSeasonRewards(_gameStaticModel);
			
			InitializeSeasons(_gameStaticModel);
			
			InitializeCombatLogEntries(_gameDynamicModel);

			// The clan system refreshes last, after the combat log entries.
			_clanSystem.RefreshWarehouses();
		}

		/// <summary>
		/// Each building is obtained from the container, initialised with its static and dynamic
		/// models, and registered under its dynamic id. Buildings with unknown templates are
		/// skipped.
		/// </summary>
		private void InitBuildingsWarehouse(GameDynamicModel gameDynamicModel) {
			foreach (string buildingId in gameDynamicModel.Buildings) {
				BuildingDynamicModel buildingDynamic = gameDynamicModel.GetBuilding(buildingId);
				BuildingStaticModel buildingStatic = _gameStaticModel.GetBuilding(buildingDynamic.templateId);
				if (buildingStatic == null) continue;

				Building building = _zenject.Resolve<Building>();
				building.Init(buildingStatic, buildingDynamic);
				_buildingWarehouse.RegisterAndResolve(buildingId, building);
			}
		}
		
		/// <summary>
		/// Every static resource becomes a Resource keyed by its own Id. References are resolved
		/// only after the whole array is registered.
		/// </summary>
		private void InitResourcesWarehouse(GameStaticModel gameStaticModel) {
			foreach (zaltanix.resources.ResourceStaticModel staticResource in gameStaticModel.GetResourcesArray()) {
				Resource resource = new Resource(staticResource);
				_resourcesWarehouse.Register(resource.Id, resource);
			}
			
			_resourcesWarehouse.ResolveAllReferences();
		}

		/// <summary>
		/// Progress entries are keyed by progress.Id, not by the loop id. This method makes no
		/// resolve call.
		/// </summary>
		private void InitProgressWarehouse(GameDynamicModel gameDynamicModel) {
			foreach (string progressId in gameDynamicModel.Progress) {
				ProgressDynamicModel dynamicModel = gameDynamicModel.GetProgress(progressId);

				Zaltanix.Core.Game.Base.Model.Progress.Progress progress = new Zaltanix.Core.Game.Base.Model.Progress.Progress(dynamicModel);
				_progressWarehouse.Register(progress.Id, progress);
			}
		}

		private void InitCharacter(CharacterDynamicModel dynamicModel) {
			// A null model or a null templateId ends the call before anything is created.
			if (dynamicModel == null || dynamicModel.templateId == null) return;
			
			Dictionary<string, Inventory> inventories = new Dictionary<string, Inventory>();
			// Dictionary.Add throws if the same inventory id is listed twice for one character.
			// This map is built before the static template is checked.
			foreach (var inventoryId in dynamicModel.inventories) {
				inventories.Add(inventoryId, _inventoryWarehouse.Find(inventoryId));
			}
			
			CharacterStaticModel staticModel = _gameStaticModel.GetCharacter(dynamicModel.templateId) as CharacterStaticModel;

			if (staticModel == null) return;
			
			Character character = new Character(staticModel, dynamicModel, _gameStaticModel.GetLeveling(), inventories);
			
			// The character is injected by the container before registration, so its injected
			// members are set before the warehouse resolves it.
			_container.Inject(character);
			
			_characterWarehouse.RegisterAndResolve(dynamicModel.id, character);
		}
		
		private void InitializeQuests(GameDynamicModel gameDynamicModel) {
			_questsWarehouse.Clear();
			foreach (var questId in gameDynamicModel.Quests) {
				QuestDynamicModel questDynamicModel = gameDynamicModel.GetQuest(questId);

				// Any exception from the template lookup or from Quest construction is caught. It
				// is logged with the template_id and only that quest is dropped; the loop
				// continues.
				try {
					QuestStaticModel questStaticModel = _gameStaticModel.GetQuest(questDynamicModel.template_id);
					Quest quest = new Quest(questStaticModel, questDynamicModel);
					_questsWarehouse.Register(questId, quest);
				} catch (Exception exception) {
					Debug.LogError("Quest type " + questDynamicModel.template_id + " no longer exists. Ignoring it.");
				}
			}

			_questsWarehouse.ResolveAllReferences();
		}

		private void InitializeGroupQuests(GameDynamicModel gameDynamicModel) {
			_questsGroupsWarehouse.Clear();
			foreach (var questId in gameDynamicModel.QuestsGroups) {
				QuestGroupDynamicModel questGroupDynamicModel = gameDynamicModel.GetQuestGroup(questId);
				
				try {
					// The static group is fetched with the group's own key, questId, while the
					// error message reports its template_id.
					QuestGroupStaticModel questGroupStaticModel = _gameStaticModel.GetQuestGroup(questId);
					QuestGroup quest = new QuestGroup(questGroupStaticModel, questGroupDynamicModel);
					_questsGroupsWarehouse.Register(questId, quest);
				} catch (Exception exception) {
					Debug.LogError("Quest group type " + questGroupDynamicModel.template_id + " no longer exists. Ignoring it.");
				}
			}
			
			_questsGroupsWarehouse.ResolveAllReferences();
		}

		private void InitializeSeasonRewards(GameStaticModel gameStaticModel) {
			foreach (string seasonId in gameStaticModel.SeasonRewards) {
				SeasonRewardStaticModel seasonRewardStaticModel = gameStaticModel.GetSeasonReward(seasonId);
				
				if(seasonRewardStaticModel == null) continue;

				// Each reward comes from the factory, is bound to its static model with
				// AssociateWith, and is registered under its static id. Null static models are
				// skipped.
				ISeasonReward seasonReward = _seasonRewardFactory.Create();
				seasonReward.AssociateWith(seasonRewardStaticModel);
				_seasonRewardsWarehouse.Register(seasonId, seasonReward);
			}
			
			_seasonRewardsWarehouse.ResolveAllReferences();
		}

		private void InitializeSeasons(GameStaticModel gameStaticModel) {
			foreach (string seasonId in gameStaticModel.Seasons) {
				SeasonStaticModel seasonStaticModel = gameStaticModel.GetSeason(seasonId);
				
				if(seasonStaticModel == null) continue;
            
				// Seasons follow the same create, associate and register pattern as season
				// rewards, and are resolved once after the loop.
				ISeason season = _seasonFactory.Create();
				season.AssociateWith(seasonStaticModel);
				_seasonsWarehouse.Register(seasonId, season);
			}
			
			_seasonsWarehouse.ResolveAllReferences();
		}

		private void InitializeIncrementalSales(GameDynamicModel gameDynamicModel) {
			foreach (var incrementalSaleId in gameDynamicModel.IncrementalSales) {
				IncrementalSaleDynamicModel incrementalSaleDynamicModel = gameDynamicModel.GetIncrementalSale(incrementalSaleId);

				if (incrementalSaleDynamicModel == null) continue;
				
				// Sales whose dynamic model is null are skipped. This warehouse finishes with
				// ResolvePending rather than ResolveAllReferences.
				IIncrementalSale incrementalSale = _incrementalSaleFactory.Create();
				incrementalSale.AssociateWith(incrementalSaleDynamicModel);
				_incrementalSalesWarehouse.Register(incrementalSaleId, incrementalSale);
			}
			
			_incrementalSalesWarehouse.ResolvePending();
		}
		
		private void InitializeCombatLogEntries(GameDynamicModel gameDynamicModel) {
			foreach (var combatLogEntryId in gameDynamicModel.CombatLogEntries) {
				Zaltanix.Zombies.Model.CombatLog.CombatLogEntryDynamicModel combatLogEntryDynamicModel = gameDynamicModel.GetCombatLogEntry(combatLogEntryId);

				if (combatLogEntryDynamicModel == null) continue;
				
				// Each entry comes from the factory and is bound to its dynamic model. Null
				// entries are skipped, and references are resolved once after all entries are
				// registered.
				ICombatLogEntry combatLogEntry = _combatLogEntryFactory.Create();
				combatLogEntry.AssociateWith(combatLogEntryDynamicModel);
				_combatLogEntryWarehouse.Register(combatLogEntryId, combatLogEntry);
			}
			
			_combatLogEntryWarehouse.ResolveAllReferences();
		}

		#endregion
	}

}
