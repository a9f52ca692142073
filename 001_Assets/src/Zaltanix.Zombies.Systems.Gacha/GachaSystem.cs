/*
 * Builds game objects from gacha prize results. Prize records in the older server format are
 * wrapped one by one by a factory. They are then merged so that each character, resource, item or
 * item fragment key appears once, with its amounts summed. RefreshWarehouses takes those prizes
 * and builds characters, items and fragments for the ones marked new, using the local player's
 * dynamic data and the static templates, and registers them in the shared warehouses. It then
 * resolves references, rebuilds squads whose member count changed, and redraws the base camp
 * characters. The builder helpers return null when a template or data record is missing, and the
 * caller skips that prize.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Model.Squads;
using zaltanix.corebase;
using zaltanix.core.model;
using zaltanix.core.model.character;
using zaltanix.core.service;
using Zenject;

using Item = Zaltanix.Zombies.Model.Items.Item;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;
using Character = Zaltanix.Zombies.Model.Characters.Character;
using CharacterStaticModel = Zaltanix.Zombies.Model.Characters.CharacterStaticModel;
using CharacterDynamicModel = Zaltanix.Zombies.Model.Characters.CharacterDynamicModel;

namespace Zaltanix.Zombies.Systems.Gacha
{
	/// <summary>
	/// Holds only injected services, all readonly and set once in the constructor, so it keeps no
	/// state of its own between calls.
	/// </summary>
	public class GachaSystem : IInitializable
	{
		/// <summary>
		/// The plain factory wraps one older-format prize record. The override factory builds a
		/// prize from an existing one plus a new amount, and merging uses it for that.
		/// </summary>
		readonly GachaPrizeModel.Factory _prizeFactory;
		readonly GachaPrizeModel.CopyFactory _prizeCopyFactory;
		readonly GachaPrizeModel.OverrideFactory _prizeOverrideFactory;

		/// <summary>
		/// RefreshWarehouses registers new objects in these warehouses by id and then asks each
		/// warehouse to resolve its references.
		/// </summary>
		readonly IWarehouse<zaltanix.corebase.Item> _itemsWarehouse;
		readonly IWarehouse<zaltanix.core.model.character.Character> _charactersWarehouse;
		readonly IWarehouse<Inventory> _inventoriesWarehouse;
		readonly IWarehouse<Squad> _squadsWarehouse;
		readonly IWarehouse<HordeEventModel> _hordeEventsWarehouse;

		/// <summary>
		/// This is the dynamic model bound under the "localplayer" id. Every builder below reads
		/// character, item, inventory and squad data from it by data id.
		/// </summary>
		readonly GameDynamicModel _gameDynamicModel;
		readonly IGameStaticModel _gameStaticModel;
		readonly DiContainer _diContainer;
		/// <summary>
		/// This is the faction bound under "player", and it is assigned to every character built
		/// here.
		/// </summary>
		readonly Faction _playerFaction;
		/// <summary>
		/// New characters are added to its view's model, and its view is redrawn at the end of
		/// RefreshWarehouses.
		/// </summary>
		readonly BaseCampController _baseCampController;

		/// <summary>
		/// The factory yields blank items that Init fills. ItemSystem is asked about items already
		/// known before new ones are built for inventory slots.
		/// </summary>
		readonly Item.Factory _itemFactory;
		readonly ItemSystem _itemSystem;

		public GachaSystem(
			DiContainer diContainer,
			GachaPrizeModel.Factory prizeFactory,
			GachaPrizeModel.CopyFactory copyFactory,
			GachaPrizeModel.OverrideFactory overrideFactory,
			IWarehouse<zaltanix.core.model.character.Character> charactersWarehouse,
			IWarehouse<zaltanix.corebase.Item> itemsWarehouse,
			IWarehouse<Inventory> inventoriesWarehouse,
			IWarehouse<Squad> squadsWarehouse,
			IWarehouse<HordeEventModel> hordeEventsWarehouse,
			IGameStaticModel gameStaticMode,
			[Inject(Id = "localplayer")] GameDynamicModel gameDynamicModel,
			[Inject(Id = "player")] Faction playerFaction,
			BaseCampController baseCampController,
			Item.Factory itemFactory,
			ItemSystem itemSystem
		)
		{
			_diContainer = diContainer;
			_prizeFactory = prizeFactory;
			_prizeCopyFactory = copyFactory;
			_prizeOverrideFactory = overrideFactory;
			_charactersWarehouse = charactersWarehouse;
			_itemsWarehouse = itemsWarehouse;
			_inventoriesWarehouse = inventoriesWarehouse;
			_squadsWarehouse = squadsWarehouse;
			_hordeEventsWarehouse = hordeEventsWarehouse;
			_gameStaticModel = gameStaticMode;
			_gameDynamicModel = gameDynamicModel;
			_playerFaction = playerFaction;
			_baseCampController = baseCampController;
			_itemFactory = itemFactory;
			_itemSystem = itemSystem;
		}

		/// <summary>
		/// Required by IInitializable; it is empty because all work happens in the public calls.
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// The result can be shorter than the input. For example, three records where two share a
		/// character template become two prizes.
		/// </summary>
		public GachaPrizeModel[] ConvertFromLegacy(zaltanix.coreserver.calls.gachas.GachaPrizesModel[] legacyPrizes)
		{
			var prizes = new GachaPrizeModel[legacyPrizes.Length];
			for (var i = 0; i < legacyPrizes.Length; i++)
			{
				var baseData = legacyPrizes[i];
				prizes[i] = _prizeFactory.Create(baseData);
			}

			return MergeDuplicatePrizes(prizes);
		}

		/// <summary>
		/// Takes the first remaining prize and sums the Amount of every prize of the same kind and
		/// key, itself included. It adds one override prize with that total, drops all of those
		/// prizes, and repeats, so the output keeps the order of first appearance. Example:
		/// [character A x1, resource R x5, character A x2] first gives A with total 3 and leaves [R
		/// x5], then R with total 5, so the result is [A x3, R x5].
		/// </summary>
		public GachaPrizeModel[] MergeDuplicatePrizes(GachaPrizeModel[] prizes)
		{
			// Works on a copy so that removing entries leaves the caller's array unchanged.
			var prizeList = new System.Collections.Generic.List<GachaPrizeModel>(prizes);
            var mergedPrizes = new System.Collections.Generic.List<GachaPrizeModel>();

			while (prizeList.Count > 0)
            {
                var prize = prizeList[0];
                var totalAmount = CalculateTotalAmount(prize, prizeList);

                // The merged prize is derived from the first occurrence of the key together with
                // the summed total.
                var mergedPrize = _prizeOverrideFactory.Create(prize, totalAmount);
                mergedPrizes.Add(mergedPrize);
                // Returns a new list without the current prize and every prize that was summed
                // with it, so the next pass starts at the next unmerged key.
                prizeList = RemoveDuplicatesAndSelf(prize, prizeList);
            }

			return mergedPrizes.ToArray();
		}

		/// <summary>
		/// Dispatches on the runtime type to the overload for that prize kind. A prize of any other
		/// kind leaves the list as it is.
		/// </summary>
		static System.Collections.Generic.List<GachaPrizeModel> RemoveDuplicatesAndSelf(
            GachaPrizeModel source,
            System.Collections.Generic.List<GachaPrizeModel> prizes)
		{
            if (source is CharacterGachaPrizeModel src1) { return RemoveDuplicatesAndSelf(src1, prizes); }
            if (source is ResourceGachaPrizeModel src2) { return RemoveDuplicatesAndSelf(src2, prizes); }
            if (source is ItemGachaPrizeModel src3) { return RemoveDuplicatesAndSelf(src3, prizes); }
            if (source is ItemFragmentGachaPrizeModel src4) { return RemoveDuplicatesAndSelf(src4, prizes); }
			return prizes;
		}

		/// <summary>
		/// Keeps every prize that is not a character prize with the same TemplateId. The source
		/// matches itself, so it is removed as well. Prizes of other kinds with an equal id stay.
		/// </summary>
		static System.Collections.Generic.List<GachaPrizeModel> RemoveDuplicatesAndSelf(
            CharacterGachaPrizeModel source,
            System.Collections.Generic.List<GachaPrizeModel> prizes)
		{
			var result = new System.Collections.Generic.List<GachaPrizeModel>(prizes.Count);
			foreach(var prize in prizes)
            {
				if(prize is CharacterGachaPrizeModel data && data.TemplateId == source.TemplateId)
				{
					continue;
				}
				result.Add(prize);
			}
			return result;
		}

		/// <summary>
		/// Same filter, keyed by ResourceId among resource prizes.
		/// </summary>
		static System.Collections.Generic.List<GachaPrizeModel> RemoveDuplicatesAndSelf(
            ResourceGachaPrizeModel source,
            System.Collections.Generic.List<GachaPrizeModel> prizes)
		{
			var result = new System.Collections.Generic.List<GachaPrizeModel>(prizes.Count);
			foreach(var prize in prizes)
            {
				if(prize is ResourceGachaPrizeModel data && data.ResourceId == source.ResourceId)
				{
					continue;
				}
				result.Add(prize);
			}
			return result;
		}

		/// <summary>
		/// Same filter, keyed by TemplateId among item prizes.
		/// </summary>
		static System.Collections.Generic.List<GachaPrizeModel> RemoveDuplicatesAndSelf(
            ItemGachaPrizeModel source,
            System.Collections.Generic.List<GachaPrizeModel> prizes)
		{
			var result = new System.Collections.Generic.List<GachaPrizeModel>(prizes.Count);
			foreach(var prize in prizes)
            {
				if(prize is ItemGachaPrizeModel data && data.TemplateId == source.TemplateId)
				{
					continue;
				}
				result.Add(prize);
			}
			return result;
		}

		/// <summary>
		/// Same filter, keyed by TemplateId among item fragment prizes.
		/// </summary>
		static System.Collections.Generic.List<GachaPrizeModel> RemoveDuplicatesAndSelf(
            ItemFragmentGachaPrizeModel source,
            System.Collections.Generic.List<GachaPrizeModel> prizes)
		{
			var result = new System.Collections.Generic.List<GachaPrizeModel>(prizes.Count);
			foreach(var prize in prizes)
            {
				if(prize is ItemFragmentGachaPrizeModel data && data.TemplateId == source.TemplateId)
				{
					continue;
				}
				result.Add(prize);
			}
			return result;
		}

		/// <summary>
		/// Picks the summing helper by runtime type, using the same key as the matching
		/// RemoveDuplicatesAndSelf overload so that the summed set and the removed set agree. Other
		/// kinds total 0.
		/// </summary>
		int CalculateTotalAmount(
            GachaPrizeModel source,
            System.Collections.Generic.IEnumerable<GachaPrizeModel> prizes)
		{
             if (source is CharacterGachaPrizeModel src1) { return CalculateCharacterTotalAmount(src1.TemplateId, prizes); }
             if (source is ResourceGachaPrizeModel src2) { return CalculateResourceTotalAmount(src2.ResourceId, prizes); }
             if (source is ItemGachaPrizeModel src3) { return CalculateItemTotalAmount(src3.TemplateId, prizes); }
             if (source is ItemFragmentGachaPrizeModel src4) { return CalculateItemFragmentTotalAmount(src4.TemplateId, prizes); }
             return 0;
		}

		/// <summary>
		/// Adds up Amount over the character prizes with this TemplateId. For example, amounts 1
		/// and 2 give 3; with no match the result is 0.
		/// </summary>
		static int CalculateCharacterTotalAmount(string characterType, System.Collections.Generic.IEnumerable<GachaPrizeModel> prizes)
		{
			var totalAmount = 0;
			foreach(var prize in prizes)
			{
				if (!(prize is CharacterGachaPrizeModel characterPrize)) { continue; }
				if (characterPrize.TemplateId != characterType) { continue; }
				totalAmount += characterPrize.Amount;
			}
			return totalAmount;
		}

		/// <summary>
		/// Same sum, matched on ResourceId among resource prizes.
		/// </summary>
		static int CalculateResourceTotalAmount(string resourceId, System.Collections.Generic.IEnumerable<GachaPrizeModel> prizes)
		{
			var totalAmount = 0;
			foreach(var prize in prizes)
			{
				if (!(prize is ResourceGachaPrizeModel characterPrize)) { continue; }
				if (characterPrize.ResourceId != resourceId) { continue; }
				totalAmount += characterPrize.Amount;
			}
			return totalAmount;
		}

		/// <summary>
		/// Same sum, matched on TemplateId among item prizes.
		/// </summary>
		static int CalculateItemTotalAmount(string itemType, System.Collections.Generic.IEnumerable<GachaPrizeModel> prizes)
		{
			var totalAmount = 0;
			foreach(var prize in prizes)
			{
				if (!(prize is ItemGachaPrizeModel characterPrize)) { continue; }
				if (characterPrize.TemplateId != itemType) { continue; }
				totalAmount += characterPrize.Amount;
			}
			return totalAmount;
		}

		/// <summary>
		/// Same sum, matched on TemplateId among item fragment prizes.
		/// </summary>
		static int CalculateItemFragmentTotalAmount(string itemFragmentType, System.Collections.Generic.IEnumerable<GachaPrizeModel> prizes)
		{
			var totalAmount = 0;
			foreach(var prize in prizes)
			{
				if (!(prize is ItemFragmentGachaPrizeModel characterPrize)) { continue; }
				if (characterPrize.TemplateId != itemFragmentType) { continue; }
				totalAmount += characterPrize.Amount;
			}
			return totalAmount;
		}

		public void RefreshWarehouses(GachaPrizeModel[] prizes)
		{
			// A null array adds nothing, and it also skips the reference resolution, the squad
			// rebuild and the redraw below.
			if (prizes == null)
				return;

			foreach (var prize in prizes)
			{
				if (prize is CharacterGachaPrizeModel characterPrize) {
					// Only prizes marked new create objects; the rest are passed over.
					if (!characterPrize.IsNew) { continue; }
					var character = CreateCharacterModel(characterPrize) as Character;
					// A missing template or data record gives null. The continue then also skips
					// this prize's fragment item.
					if (character == null) { continue; }
					_charactersWarehouse.Register(character.Id, character);
					// Added to the base camp model so that the redraw at the end includes it.
					_baseCampController.View.Model.Characters.Add(character);

					// Each new character prize also has a fragment item, found through its
					// FragmentItemDataId.
					var fragmentItem = CreateCharacterFragmentItem(characterPrize);
					if (fragmentItem == null) { continue; }
					_itemsWarehouse.Register(fragmentItem.Id, fragmentItem);
				}

				// Resource prizes match none of these branches, so they create nothing here.
				if (prize is ItemGachaPrizeModel itemPrize) {
					if (!itemPrize.IsNew) { continue; }
					var item = CreateItem(itemPrize);
					if (item == null) { continue; }
					_itemsWarehouse.Register(item.Id, item);
				}

				if (prize is ItemFragmentGachaPrizeModel itemFragmentPrize) {
					if (!itemFragmentPrize.IsNew) { continue; }
					var itemFragment = CreateItemFragment(itemFragmentPrize);
					if (itemFragment == null) { continue; }
					_itemsWarehouse.Register(itemFragment.Id, itemFragment);
				}
			}

			// Runs after every new object is registered, so each warehouse resolves against the
			// full set.
			_charactersWarehouse.ResolveAllReferences();
			_itemsWarehouse.ResolveAllReferences();
			_inventoriesWarehouse.ResolveAllReferences();
			_hordeEventsWarehouse.ResolveAllReferences();

			// A squad is rebuilt from its data when the warehouse lacks it or when its character
			// count differs from the length of the data's characterIds. For example, a stored
			// squad with 2 characters is replaced when the data lists 3. Unregister comes before
			// Register so the key is freed first.
			foreach (var k in _gameDynamicModel.Squads)
			{
				var data = _gameDynamicModel.GetSquad(k);
				var squad = _squadsWarehouse.Find(k);
				if (squad == null || squad.CharactersCount != data.characterIds.Length)
				{
					squad = new Squad(data);
					_squadsWarehouse.Unregister(k);
					_squadsWarehouse.Register(k, squad);
				}
				// Every squad, whether rebuilt or kept, resolves its references again after the
				// new characters are registered.
				_squadsWarehouse.ResolveReferences(squad);
			}

			// Frees and then shows every character so that the view matches the updated character
			// list.
			_baseCampController.View.FreeAllCharacters();
			_baseCampController.View.ShowAllCharacters();
		}

		/// <summary>
		/// Returns null when the template for prize.TemplateId or the data for prize.DataId is
		/// missing or of another model type, because of the as casts. The inventories are built
		/// from the same data id.
		/// </summary>
		zaltanix.core.model.character.Character CreateCharacterModel(CharacterGachaPrizeModel prize)
		{
			var template = _gameStaticModel.GetCharacter(prize.TemplateId) as CharacterStaticModel;
			if (template == null) { return null; }

			var data = _gameDynamicModel.GetCharacter(prize.DataId) as CharacterDynamicModel;
			if (data == null) { return null; }

			var inventories = CreateInventories(prize);

			var character = new Character(
				template,
				data,
				_gameStaticModel.GetLeveling(),
				inventories
			) {
				Faction = _playerFaction
			};
			return character;
		}

		/// <summary>
		/// The fragment item is found through FragmentItemDataId, and its template comes from the
		/// item data's own templateId rather than from the prize.
		/// </summary>
		zaltanix.corebase.Item CreateCharacterFragmentItem(CharacterGachaPrizeModel prize)
		{
			var itemData = _gameDynamicModel.GetItem(prize.FragmentItemDataId);
			if (itemData == null) { return null; }

			var itemTemplate = _gameStaticModel.GetItem(itemData.templateId) as ItemStaticModel;
			if (itemTemplate == null) { return null; }

			return CreateItem(itemTemplate, itemData);
		}

		/// <summary>
		/// Takes the template from prize.TemplateId and the data from prize.DataId, and returns
		/// null if either is missing.
		/// </summary>
		Item CreateItem(ItemGachaPrizeModel prize)
		{
			var templateId = prize.TemplateId;
			var template = _gameStaticModel.GetItem(templateId) as ItemStaticModel;
			if (template == null) { return null; }

			var itemData = _gameDynamicModel.GetItem(prize.DataId);
			if (itemData == null) { return null; }

			return CreateItem(template, itemData);
		}

		/// <summary>
		/// A null template or null data returns null with nothing registered. Otherwise a blank
		/// item is filled by Init and then registered and resolved in the items warehouse before it
		/// is returned.
		/// </summary>
		Item CreateItem(ItemStaticModel template, ItemDynamicModel data)
		{
			if (template == null) { return null; }
			if (data == null) { return null; }

			var item = _itemFactory.Create();
			item.Init(
				template,
				data
			);

			_itemsWarehouse.RegisterAndResolve(item.Id, item);

			return item;
		}

		/// <summary>
		/// Follows the same steps as CreateItem: the template comes from the prize's TemplateId and
		/// the data from its DataId.
		/// </summary>
		zaltanix.corebase.Item CreateItemFragment(ItemFragmentGachaPrizeModel prize)
		{
			var itemTemplate = _gameStaticModel.GetItem(prize.TemplateId) as ItemStaticModel;
			if (itemTemplate == null) { return null; }

			var itemData = _gameDynamicModel.GetItem(prize.DataId);
			if (itemData == null) { return null; }

			var itemFragment = _itemFactory.Create();
			itemFragment.Init(
				itemTemplate,
				itemData
			);

			_itemsWarehouse.RegisterAndResolve(itemFragment.Id, itemFragment);

			return itemFragment;
		}

		/// <summary>
		/// The result is keyed by inventory data id. Ids whose data, template or built inventory is
		/// missing are left out, so the dictionary can hold fewer entries than data.inventories,
		/// and a repeated id makes Add throw. A null result here reaches the Character constructor
		/// as its inventories.
		/// </summary>
		System.Collections.Generic.Dictionary<string, Inventory> CreateInventories(CharacterGachaPrizeModel prize)
		{
			var data = _gameDynamicModel.GetCharacter(prize.DataId) as CharacterDynamicModel;
			if (data == null) { return null; }

			// The template is only checked and not used below. If it is missing, no inventories
			// are built at all.
			var template = _gameStaticModel.GetCharacter(data.templateId) as CharacterStaticModel;
			if (template == null) { return null; }

			var result = new System.Collections.Generic.Dictionary<string, Inventory>(data.inventories.Length);
			foreach (var inventoryDataId in data.inventories)
			{
				//Go data
				var dynamicModel = _gameDynamicModel.GetInventory(inventoryDataId);
				if (dynamicModel == null){ continue; }

				//Go template
				var templateModel = _gameStaticModel.GetInventory(dynamicModel.templateId);
				if (templateModel == null){ continue; }

				//Build
				var inventory = CreateInventory(dynamicModel, templateModel);
				if (inventory == null) { continue; }

				//Add to byId dictionary
				result.Add(inventoryDataId, inventory);
			}

			return result;
		}

		/// <summary>
		/// Instantiates the inventory through the DI container so that its own dependencies are
		/// injected. Before registering it, the method makes sure every item named in a slot
		/// exists.
		/// </summary>
		Inventory CreateInventory(
			InventoryDynamicModel data,
			InventoryStaticModel template
		)
		{
			Inventory inventory = _diContainer.Instantiate<Inventory>();
			inventory.Init(
				template,
				data,
				_itemsWarehouse,
				_gameDynamicModel
			);

			foreach (var slot in data.slots)
			{
				var itemId = slot.itemId;
				// A null or empty itemId marks an empty slot.
				if (string.IsNullOrEmpty(itemId)) { continue; }

				var item = _itemSystem.FindItem(itemId);
				// An item unknown to ItemSystem is built from its instance data and definition.
				// The result is not put into the inventory here; CreateItem only registers it in
				// the items warehouse.
				if (item == null)
				{
					var itemDynamicModel = _itemSystem.FindItemInstance(itemId);
					if(itemDynamicModel == null) { continue; }
					var itemTemplate = _itemSystem.FindItemDefinition(itemDynamicModel.templateId);
					if(itemTemplate == null) { continue; }
					item = CreateItem(itemTemplate, itemDynamicModel);
				}
			}

			// This happens after the slot loop, so the inventory is resolved once its slot items
			// are in the items warehouse.
			_inventoriesWarehouse.RegisterAndResolve(inventory.Id, inventory);

			return inventory;
		}
	}
}
