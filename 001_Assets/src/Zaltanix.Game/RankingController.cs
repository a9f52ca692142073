/*
 * Binds the generic ranking controller to RankingModel without adding behavior.
 */
using zaltanix.ranking;

namespace Zaltanix.Game
{
  public class RankingController : zaltanix.ranking.RankingController<RankingModel>
  {
  }
}
