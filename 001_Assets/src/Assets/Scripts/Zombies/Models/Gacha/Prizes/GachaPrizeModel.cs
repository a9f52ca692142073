/*
 * Abstract base for gacha prizes: holds the id, requires each subclass to report its type and
 * rarity, and declares three factory bindings whose signatures match GachaPrizeFactory's Create
 * overloads.
 */
using zaltanix.core.game.gacha;
using Zaltanix.Frameworks.MVC;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.gachas;
using Zaltanix.Zombies.Utils.Behaviours;
using Zenject;

namespace Zaltanix.Zombies.Model.Gachas.Prizes
{
	public abstract class GachaPrizeModel : IModel, IRarityRelated
	{
		public class Factory : Factory<GachaPrizesModel, GachaPrizeModel>
		{
		}

		public class CopyFactory : Factory<GachaPrizeModel, GachaPrizeModel>
		{
		}

		public class OverrideFactory : Factory<GachaPrizeModel, int, GachaPrizeModel>
		{
		}

		public string Id { get; set; }

		public abstract EType Type { get; }

		public abstract ERarity Rarity { get; }

		public GachaPrizeModel(string id)
		{
			Id = id;
		}

		public GachaPrizeModel(GachaPrizesModel prize)
		{
			Id = prize.json;
		}

		/// <summary>
		/// ITEM and FRAGMENTS both map to Item, and NORMAL maps to Resource; ItemFragment never
		/// comes from here, because the factory tells fragments apart by static data, and unmatched
		/// values give None.
		/// </summary>
		public static EType ConvertToType(GachaType gachaType)
		{
			switch (gachaType)
			{
				case GachaType.NONE:
					return EType.None;
				case GachaType.ITEM:
				case GachaType.FRAGMENTS:
					return EType.Item;
				case GachaType.NORMAL:
					return EType.Resource;
				case GachaType.CHARACTER:
					return EType.Character;
			}

			return EType.None;
		}
	}
}
