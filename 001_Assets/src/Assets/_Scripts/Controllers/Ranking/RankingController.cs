/*
 * Specializes the ranking library's generic RankingController for PlayerRankingModel entries and
 * adds nothing else.
 */
using zaltanix.ranking;
using Zaltanix.Zombies.Model.Ranking;

namespace Zaltanix.Zombies.Controllers.Ranking {
	public class RankingController : RankingController<PlayerRankingModel> {
	}
}
