/*
 * Declares SeasonRankingController, a pooled controller pairing PlayerRankingItemModel with
 * PlayerRankingView; it adds no members.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Ranking;
using Zaltanix.Zombies.Views.Ranking;

namespace Zaltanix.Zombies.Controllers.Ranking {
	public class SeasonRankingController : PooledController<PlayerRankingItemModel, PlayerRankingView> {
	}
}
