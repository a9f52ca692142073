/*
 * Per-type pooled controller for ranking views; it adds no members to PooledByTypeController.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Zombies.Controllers.Ranking {
	public class RankingViewController : PooledByTypeController {
	}
}
