/*
 * Builds gacha prize models in three ways: from a server prize record, as a plain copy of an
 * existing prize, and as a copy whose gained amount is replaced. Server records are routed by item
 * static data first, character fragments and then item fragments, and only after that by gacha
 * type. Every prize is created through the Zenject container with positional constructor
 * arguments, so fields marked [Inject] on the prize classes are filled; an unhandled type yields
 * null.
 */
using zaltanix.core.game.gacha;
using zaltanix.corebase;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.gachas;
using Zaltanix.Zombies.Model.Items;
using Zenject;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;

namespace Zaltanix.Zombies.Model.Gachas.Prizes
{
	public class GachaPrizeFactory :
		IFactory<GachaPrizesModel, GachaPrizeModel>,
		IFactory<GachaPrizeModel, GachaPrizeModel>,
		IFactory<GachaPrizeModel, int, GachaPrizeModel>
	{
		private readonly DiContainer _container;
		private readonly IGameStaticModel _gameStaticModel;

		public GachaPrizeFactory(
			DiContainer container,
			IGameStaticModel gameStaticModel)
		{
			_container = container;
			_gameStaticModel = gameStaticModel;
		}

		/// <summary>
		/// Fragment checks run before the type switch, and both match only Item-typed records, so
		/// an item whose static names a fragment character becomes a character prize even if it
		/// also names a fragment item.
		/// </summary>
		public GachaPrizeModel Create(GachaPrizesModel prize)
		{
			EType type = GachaPrizeModel.ConvertToType(prize.Type);

			if (IsCharacterFragment(prize))
			{
				return CreateCharacterFromFragment(prize);
			}

			if (IsItemFragment(prize))
			{
				return CreateItemFragmentPrize(prize);
			}

			switch (type)
			{
				case EType.Item:
					return CreateItemPrize(prize);
				case EType.Resource:
					// prize.json serves as both the prize id and the resource id; the delta is the
					// new total minus the old, so a value of 150 after 100 gives Amount 150 and
					// AmountDelta 50.
					return _container.Instantiate<ResourceGachaPrizeModel>(new object[]
					{
						prize.json,
						prize.json,
						prize.value,
						prize.value - prize.previous_value
					});
				case EType.Character:
					// A character-typed record also goes through the item lookup, so prize.json
					// must name an item static or the result is null.
					return CreateCharacterFromFragment(prize);
			}

			return null;
		}

		/// <summary>
		/// Copies keep every value and are rebuilt through the container rather than cloned, so
		/// injected fields are set on the copy too; a prize whose runtime class does not match its
		/// Type gives null.
		/// </summary>
		public GachaPrizeModel Create(GachaPrizeModel prize)
		{
			switch (prize.Type)
			{
				case EType.Character:
					CharacterGachaPrizeModel characterModel = prize as CharacterGachaPrizeModel;
					if (characterModel == null)
					{
						return null;
					}

					// Arguments are listed in the constructor's parameter order: id, data id,
					// template id, fragment item id, total, delta, new flag.
					return _container.Instantiate<CharacterGachaPrizeModel>(new object[]
					{
						characterModel.Id,
						characterModel.DataId,
						characterModel.TemplateId,
						characterModel.FragmentItemDataId,
						characterModel.Amount,
						characterModel.AmountDelta,
						characterModel.IsNew
					});
				case EType.Resource:
					ResourceGachaPrizeModel resourceModel = prize as ResourceGachaPrizeModel;
					if (resourceModel == null)
					{
						return null;
					}

					return _container.Instantiate<ResourceGachaPrizeModel>(new object[]
					{
						resourceModel.Id,
						resourceModel.ResourceId,
						resourceModel.Amount,
						resourceModel.AmountDelta
					});
				case EType.Item:
					ItemGachaPrizeModel itemModel = prize as ItemGachaPrizeModel;
					if (itemModel == null)
					{
						return null;
					}

					return _container.Instantiate<ItemGachaPrizeModel>(new object[]
					{
						itemModel.Id,
						itemModel.DataId,
						itemModel.TemplateId,
						itemModel.Amount,
						itemModel.AmountDelta,
						itemModel.IsNew
					});
				case EType.ItemFragment:
					ItemFragmentGachaPrizeModel itemFragmentModel = prize as ItemFragmentGachaPrizeModel;
					if (itemFragmentModel == null)
					{
						return null;
					}

					return _container.Instantiate<ItemFragmentGachaPrizeModel>(new object[]
					{
						itemFragmentModel.Id,
						itemFragmentModel.DataId,
						itemFragmentModel.TemplateId,
						itemFragmentModel.Amount,
						itemFragmentModel.AmountDelta,
						itemFragmentModel.IsNew,
					});
			}

			return null;
		}

		/// <summary>
		/// Same as the copy overload, except AmountDelta becomes amountObtained while Amount keeps
		/// the total: an item prize with Amount 30 and AmountDelta 10, copied with 4, gets Amount
		/// 30 and AmountDelta 4.
		/// </summary>
		public GachaPrizeModel Create(GachaPrizeModel prize, int amountObtained)
		{
			switch (prize.Type)
			{
				case EType.Character:
					CharacterGachaPrizeModel characterModel = prize as CharacterGachaPrizeModel;
					if (characterModel == null)
					{
						return null;
					}

					return _container.Instantiate<CharacterGachaPrizeModel>(new object[]
					{
						characterModel.Id,
						characterModel.DataId,
						characterModel.TemplateId,
						characterModel.FragmentItemDataId,
						characterModel.Amount,
						amountObtained,
						characterModel.IsNew
					});
				case EType.Resource:
					ResourceGachaPrizeModel resourceModel = prize as ResourceGachaPrizeModel;
					if (resourceModel == null)
					{
						return null;
					}

					return _container.Instantiate<ResourceGachaPrizeModel>(new object[]
					{
						resourceModel.Id,
						resourceModel.ResourceId,
						resourceModel.Amount,
						amountObtained
					});
				case EType.Item:
					ItemGachaPrizeModel itemModel = prize as ItemGachaPrizeModel;
					if (itemModel == null)
					{
						return null;
					}

					return _container.Instantiate<ItemGachaPrizeModel>(new object[]
					{
						itemModel.Id,
						itemModel.DataId,
						itemModel.TemplateId,
						itemModel.Amount,
						amountObtained,
						itemModel.IsNew
					});
				case EType.ItemFragment:
					ItemFragmentGachaPrizeModel itemFragmentModel = prize as ItemFragmentGachaPrizeModel;
					if (itemFragmentModel == null)
					{
						return null;
					}

					return _container.Instantiate<ItemFragmentGachaPrizeModel>(new object[]
					{
						itemFragmentModel.Id,
						itemFragmentModel.DataId,
						itemFragmentModel.TemplateId,
						itemFragmentModel.Amount,
						amountObtained,
						itemFragmentModel.IsNew,
					});
			}

			return null;
		}

		/// <summary>
		/// A record counts as a character fragment only if it is Item-typed and its item static
		/// names a FragmentCharacter that is neither empty nor the literal none.
		/// </summary>
		private bool IsCharacterFragment(GachaPrizesModel prize)
		{
			EType type = GachaPrizeModel.ConvertToType(prize.Type);
			if (type != EType.Item)
			{
				return false;
			}

			var item = _gameStaticModel.GetItem(prize.json) as ItemStaticModel;
			if (item == null)
			{
				UnityEngine.Debug.LogError($"Failed to find static for item {prize.json}");
				return false;
			}

			var isCharacterFragment = !string.IsNullOrEmpty(item.FragmentCharacter) && item.FragmentCharacter != "none";
			return isCharacterFragment;
		}

		private bool IsItemFragment(GachaPrizesModel prize)
		{
			EType type = GachaPrizeModel.ConvertToType(prize.Type);
			if (type != EType.Item)
			{
				return false;
			}

			var item = _gameStaticModel.GetItem(prize.json) as ItemStaticModel;
			if (item == null)
			{
				return false;
			}

			return !string.IsNullOrEmpty(item.FragmentItem) && item.FragmentItem != "none";
		}

		/// <summary>
		/// Total and delta are both prize.value here, not a difference from previous_value; the
		/// created character id and the fragment item id are the first entries of the server
		/// arrays, or empty strings when those arrays are null or empty.
		/// </summary>
		private CharacterGachaPrizeModel CreateCharacterFromFragment(GachaPrizesModel prize)
		{
			var item = _gameStaticModel.GetItem(prize.json) as ItemStaticModel;
			if (item == null)
			{
				UnityEngine.Debug.LogError($"Failed to find static for item {prize.json}");
				return null;
			}

			var id = prize.json;
			var amount = prize.value;
			var amountDelta = prize.value;
			var isNew = prize.is_new;
			var characterId = string.Empty;
			var fragmentCharacter = item.FragmentCharacter;
			var fragmentItemId = string.Empty;

			if (prize.characters_created != null && prize.characters_created.Length > 0)
			{
				characterId = prize.characters_created[0];
			}

			if (prize.items_created != null && prize.items_created.Length > 0)
			{
				fragmentItemId = prize.items_created[0];
			}

			// The template id passed in is the item's FragmentCharacter, so the prize's Rarity is
			// looked up on that character.
			return _container.Instantiate<CharacterGachaPrizeModel>(new object[]
			{
				id,
				characterId,
				fragmentCharacter,
				fragmentItemId,
				amount,
				amountDelta,
				isNew,
			});
		}

		/// <summary>
		/// Uses prize.json as both the prize id and the item template id, with total and delta both
		/// set to prize.value; the data id is the first created item, or empty.
		/// </summary>
		private ItemFragmentGachaPrizeModel CreateItemFragmentPrize(GachaPrizesModel prize)
		{
			var id = prize.json;
			var itemTemplateId = prize.json;
			var amount = prize.value;
			var amountDelta = prize.value;
			var isNew = prize.is_new;
			var dataId = string.Empty;

			if (prize.items_created != null && prize.items_created.Length > 0)
			{
				dataId = prize.items_created[0];
			}

			return _container.Instantiate<ItemFragmentGachaPrizeModel>(new object[]
			{
				id,
				dataId,
				itemTemplateId,
				amount,
				amountDelta,
				isNew,
			});
		}

		/// <summary>
		/// Builds a plain item prize the same way as the fragment prize; only the class created
		/// differs.
		/// </summary>
		private ItemGachaPrizeModel CreateItemPrize(GachaPrizesModel prize)
		{
			var id = prize.json;
			var itemTemplateId = prize.json;
			var amount = prize.value;
			var amountDelta = prize.value;
			var isNew = prize.is_new;
			var dataId = string.Empty;

			if (prize.items_created != null && prize.items_created.Length > 0)
			{
				dataId = prize.items_created[0];
			}

			return _container.Instantiate<ItemGachaPrizeModel>(new object[]
			{
				id,
				dataId,
				itemTemplateId,
				amount,
				amountDelta,
				isNew,
			});
		}
	}
}
