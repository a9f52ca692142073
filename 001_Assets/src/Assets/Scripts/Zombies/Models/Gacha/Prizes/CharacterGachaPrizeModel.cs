/*
 * Describes a character won from a gacha, with ids, total and gained amounts and a new flag, and
 * derives its rarity from the character template.
 */
using zaltanix.core.game.gacha;
using zaltanix.coreserver.gachas;
using zaltanix.corebase;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils.Behaviours;
using Zenject;

namespace Zaltanix.Zombies.Model.Gachas.Prizes
{
	public class CharacterGachaPrizeModel : GachaPrizeModel
	{
		public string TemplateId { get; private set; }
		public string DataId { get; private set; }
		public int Amount { get; private set; }
		public int AmountDelta { get; private set; }
		public bool IsNew { get; private set; }
		public string FragmentItemDataId { get; private set; }
		/// <summary>
		/// Zenject fills this field after construction, so Rarity only works on instances built
		/// through the container, as GachaPrizeFactory builds them.
		/// </summary>
		[Inject] private IGameStaticModel _gameStaticModel;

		public override EType Type => EType.Character;

		public override ERarity Rarity
		{
			get
			{
				var character = _gameStaticModel.GetCharacter(TemplateId) as CharacterStaticModel;
				// A missing template, or one not of the zombies subtype, falls back to Common.
				if (character == null)
				{
					return ERarity.Common;
				}

				return (ERarity)character.rarity;
			}
		}

		public CharacterGachaPrizeModel(
			string id,
			string dataId,
			string templateId,
			string fragmentItemDataId,
			int totalAmount,
			int amountDelta,
			bool isNew) : base(id)
		{
			DataId = dataId;
			TemplateId = templateId;
			Amount = totalAmount;
			AmountDelta = amountDelta;
			IsNew = isNew;
			FragmentItemDataId = fragmentItemDataId;
		}
	}
}
