/*
 * Pooled controller pairing Chapter models with ChapterView instances; it adds no members to its
 * base.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.PvE;
using Zaltanix.Zombies.Views.PvE;

namespace Zaltanix.Zombies.Controllers.PvE {
	public class ChaptersController : PooledController<Chapter, ChapterView> {
	}
}
