/*
 * Rebuilds the runtime warehouses from the local player's dynamic model, pairing each dynamic
 * entry with its static template by templateId. Groups are built in a fixed order: buildings,
 * items, inventories, characters, players, arenas, incremental sales, then chests. Each group's
 * pending references are resolved before the next group starts. Objects come from the Zenject
 * container, from factories, or, for arenas, from a direct constructor. Once every group is
 * filled, the sales system is told to refresh, and the task completes synchronously.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.core.model;
using zaltanix.corebase;
using zaltanix.inapp;
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace zaltanix.game
{
	public class TaskInitWarehouses : Task
	{
		[Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
		[Inject] private IGameStaticModel _gameStaticModel;
		[Inject] private IWarehouse<Building> _buildingWarehouse;
		[Inject] private IWarehouse<Character> _characterWarehouse;
		[Inject] private IWarehouse<Inventory> _inventoryWarehouse;
		[Inject] private IWarehouse<Item> _itemWarehouse;
		[Inject] private IWarehouse<Player> _playerWarehouse;
		[Inject] private ISalesSystem _salesSystem;
		[Inject] private IWarehouse<Arena> _arenasWarehouse;
		[Inject] private IWarehouse<IIncrementalSale> _incrementalSalesWarehouse;
		[Inject] private IncrementalSaleFactory _incrementalSaleFactory;
		[Inject] private ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> _characterFactory;
		[Inject] private IWarehouse<ChestModel> _chestWarehouse;
		[Inject] private ChestFactory _chestFactory;

		[Inject] private DiContainer _zenject;
		protected override void DoStart()
		{
			// Clear old warehouses
			_buildingWarehouse.Clear();
			// Clearing the character warehouse happens inside InitCharacterWarehouse; the
			// incremental sale and chest warehouses are not cleared in this method.
			_inventoryWarehouse.Clear();
			_itemWarehouse.Clear();
			_playerWarehouse.Clear();
			_arenasWarehouse.Clear();

			// Build each warehouse using the models in _gameDynamicModel
			foreach (string buildingId in _gameDynamicModel.Buildings)
			{
				BuildingDynamicModel buildingDynamicModel = _gameDynamicModel.GetBuilding(buildingId);
				// The template is looked up by the dynamic model's templateId, not by the building
				// id used as the warehouse key.
				BuildingStaticModel buildingStaticModel = _gameStaticModel.GetBuilding(buildingDynamicModel.templateId);
				Building building = _zenject.Resolve<Building>();
				building.Init(buildingStaticModel, buildingDynamicModel);
				_buildingWarehouse.Register(buildingId, building);
			}
			// Called once after the whole group is registered, as for each group below.
			_buildingWarehouse.ResolvePending();

			foreach (string itemId in _gameDynamicModel.Items)
			{
				ItemDynamicModel itemDynamicModel = _gameDynamicModel.GetItem(itemId);
				ItemStaticModel itemStaticModel = _gameStaticModel.GetItem(itemDynamicModel.templateId);
				Item item = _zenject.Resolve<Item>();
				item.Init(itemStaticModel, itemDynamicModel);
				_itemWarehouse.Register(itemId, item);
			}
			_itemWarehouse.ResolvePending();

			foreach (string inventoryId in _gameDynamicModel.Inventories)
			{
				InventoryDynamicModel inventoryDynamicModel = _gameDynamicModel.GetInventory(inventoryId);
				InventoryStaticModel inventoryStaticModel = _gameStaticModel.GetInventory(inventoryDynamicModel.templateId);
				Inventory inventory = _zenject.Resolve<Inventory>();
				// Inventories are built after items because each inventory is given the already
				// filled item warehouse.
				inventory.Init(inventoryStaticModel, inventoryDynamicModel, _itemWarehouse, _gameDynamicModel);
				_inventoryWarehouse.Register(inventoryId, inventory);
			}
			_inventoryWarehouse.ResolvePending();

			// Shared static helper; it clears and refills the character warehouse itself.
			InitCharacterWarehouse(_gameDynamicModel, _gameStaticModel, _characterWarehouse, _characterFactory);

			foreach (string playerId in _gameDynamicModel.Players)
			{
				PlayerDynamicModel playerDynamicModel = _gameDynamicModel.GetPlayer(playerId);
				Player player = _zenject.Resolve<Player>();
				// Players have no static template; only the dynamic model is passed to Init.
				player.Init(playerDynamicModel);
				_playerWarehouse.Register(playerId, player);
			}
			_playerWarehouse.ResolvePending();

			// Arenas come purely from static data, keyed by the static model's arena ids.
			foreach (string arenaId in _gameStaticModel.Arenas)
			{
				ArenaStaticModel arenaStaticModel = _gameStaticModel.GetArena(arenaId);
				Arena arena = new Arena(arenaStaticModel);
				_arenasWarehouse.Register(arenaId, arena);
			}
			// Arenas resolve with ResolveAllReferences instead of ResolvePending.
			_arenasWarehouse.ResolveAllReferences();

			foreach (string incrementalSaleId in _gameDynamicModel.IncrementalSales)
			{
				IncrementalSaleDynamicModel incrementalSaleDynamicModel = _gameDynamicModel.GetIncrementalSale(incrementalSaleId);

				// Ids with no dynamic model are skipped instead of registering an empty sale.
				if (incrementalSaleDynamicModel == null)
				{
					continue;
				}

				IIncrementalSale incrementalSale = this._incrementalSaleFactory.Create();

				incrementalSale.AssociateWith(incrementalSaleDynamicModel);

				_incrementalSalesWarehouse.Register(incrementalSaleId, incrementalSale);
			}
			_incrementalSalesWarehouse.ResolvePending();

			// Player chests and free chests share one warehouse; a chest is skipped when its
			// dynamic model or its static template is missing.
			foreach (string chestId in _gameDynamicModel.PlayerChests)
			{
				ChestDynamicModel chestDynamic = _gameDynamicModel.GetPlayerChest(chestId);
				
				if (chestDynamic == null)
				{
					continue;
				}
				
				ChestStaticModel chestStatic = _gameStaticModel.GetChest(chestDynamic.templateId);
				
				if (chestStatic == null)
				{
					continue;
				}
				
				ChestModel chest = this._chestFactory.Create();
				
				chest.Init(chestDynamic, chestStatic);
				
				// Registered under the dynamic model's id rather than the loop key.
				_chestWarehouse.Register(chestDynamic.id, chest);
			}
			
			foreach (string chestId in _gameDynamicModel.FreeChests) 
			{
				ChestDynamicModel chestDynamic = _gameDynamicModel.GetFreeChest(chestId);
				
				if (chestDynamic == null)
				{
					continue;
				}
				
				ChestStaticModel chestStatic = _gameStaticModel.GetChest(chestDynamic.templateId);
				
				if (chestStatic == null)
				{
					continue;
				}
				
				ChestModel chest = this._chestFactory.Create();
				
				chest.Init(chestDynamic, chestStatic);
				
				_chestWarehouse.Register(chestDynamic.id, chest);
			}
			
			// One resolve covers both chest loops.
			_chestWarehouse.ResolvePending();
			
			_salesSystem.RefreshWarehouses();

            Complete();
		}

		/// <summary>
		/// Public and static, so the character warehouse can be rebuilt from any pair of models
		/// without this task.
		/// </summary>
		public static void InitCharacterWarehouse(
			IGameDynamicModel gameDynamicModel,
			IGameStaticModel gameStaticModel,
			IWarehouse<Character> characterWarehouse,
			ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> characterFactory)
		{
			// Clear old warehouses
			characterWarehouse.Clear();

			foreach (string characterId in gameDynamicModel.Characters)
			{
				CharacterDynamicModel characterDynamicModel = gameDynamicModel.GetCharacter(characterId);

				InitCharacter(characterDynamicModel, gameStaticModel, characterWarehouse, characterFactory);
			}
			
			
			// The main character comes from a separate getter and is registered after the listed
			// characters, under its own id.
			InitCharacter(gameDynamicModel.GetMainCharacter(), gameStaticModel, characterWarehouse, characterFactory);

			characterWarehouse.ResolvePending();
		}

		private static void InitCharacter(
			CharacterDynamicModel dynamicModel,
			IGameStaticModel gameStaticModel,
			IWarehouse<Character> characterWarehouse,
			ICharacterFactory<Character, CharacterStaticModel, CharacterDynamicModel> characterFactory)
		{
			// The dynamic model must be non-null, since its templateId and id are read directly.
			CharacterStaticModel staticModel = gameStaticModel.GetCharacter(dynamicModel.templateId);
			Character character = characterFactory.Create(staticModel, dynamicModel);

			characterWarehouse.Register(dynamicModel.id, character);
		}
	}
}
