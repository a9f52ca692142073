/*
 * Describes an item fragment won from a gacha, with ids, total and gained amounts and a new flag;
 * its rarity is always Common, so unlike the other prize classes it needs no injected lookup.
 */
using zaltanix.core.game.gacha;
using Zaltanix.Zombies.Model.Storage.Fragments;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.Model.Gachas.Prizes
{
	public class ItemFragmentGachaPrizeModel : GachaPrizeModel
	{
		public string TemplateId { get; private set; }
		public string DataId { get; private set; }
		public int Amount { get; private set; }
		public int AmountDelta { get; private set; }
		public bool IsNew { get; private set; }

		public override EType Type => EType.ItemFragment;

		public override ERarity Rarity => ERarity.Common;

		public ItemFragmentGachaPrizeModel(string id, string dataId, string templateId, int totalAmount, int amountDelta, bool isNew) : base(id)
		{
			DataId = dataId;
			TemplateId = templateId;
			Amount = totalAmount;
			AmountDelta = amountDelta;
			IsNew = isNew;
		}
	}
}
