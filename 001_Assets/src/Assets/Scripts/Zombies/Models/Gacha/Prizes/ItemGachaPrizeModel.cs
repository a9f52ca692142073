/*
 * Describes an item won from a gacha, with ids, total and gained amounts and a new flag, and reads
 * its rarity from the item template.
 */
using zaltanix.core.game.gacha;
using zaltanix.corebase;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Utils.Behaviours;
using Zenject;
using ItemStaticModel = Zaltanix.Zombies.Model.Items.ItemStaticModel;

namespace Zaltanix.Zombies.Model.Gachas.Prizes
{
	public class ItemGachaPrizeModel : GachaPrizeModel
	{
		public string TemplateId { get; private set; }
		public string DataId { get; private set; }
		public int Amount { get; private set; }
		public int AmountDelta { get; private set; }
		public bool IsNew { get; private set; }
		/// <summary>
		/// Set by Zenject field injection, so Rarity needs an instance created through the
		/// container.
		/// </summary>
		[Inject] private IGameStaticModel _gameStaticModel;

		public override EType Type => EType.Item;

		public override ERarity Rarity
		{
			get
			{
				var item = _gameStaticModel.GetItem(TemplateId) as ItemStaticModel;
				// An unknown template id, or a static not of the zombies item type, falls back to
				// Common.
				if (item == null)
				{
					return ERarity.Common;
				}

				return item.Rarity;
			}
		}

		public ItemGachaPrizeModel(string id, string dataId, string templateId, int totalAmount, int amountDelta, bool isNew) : base(id)
		{
			DataId = dataId;
			TemplateId = templateId;
			Amount = totalAmount;
			AmountDelta = amountDelta;
			IsNew = isNew;
		}
	}
}
