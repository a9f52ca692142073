/*
 * Describes a resource won from a gacha, with its total and gained amount, and derives its rarity
 * from the resource static read through the injected game model.
 */
using zaltanix.core.game.gacha;
using zaltanix.corebase;
using zaltanix.resources;
using Zaltanix.Zombies.Utils.Behaviours;
using Zenject;

namespace Zaltanix.Zombies.Model.Gachas.Prizes
{
	public class ResourceGachaPrizeModel : GachaPrizeModel
	{
		public string ResourceId { get; private set; }
		public int Amount { get; private set; }
		public int AmountDelta { get; private set; }
		[Inject] private IGameStaticModel _gameStaticModel;

		public override EType Type => EType.Resource;

		public override ERarity Rarity
		{
			get
			{
				ResourceStaticModel resource = _gameStaticModel.GetResource(ResourceId);
				// Premium is checked first, so a premium characters_currency still reports
				// Premium; resources that match neither case are Common.
				if (resource.premium)
				{
					return ERarity.Premium;
				}
				else if (resource.id == "characters_currency")
				{
					return ERarity.Rare;
				}

				return ERarity.Common;
			}
		}

		public ResourceGachaPrizeModel(string id, string resourceId, int totalAmount, int amountDelta) : base(id)
		{
			ResourceId = resourceId;
			Amount = totalAmount;
			AmountDelta = amountDelta;
		}
	}
}
