/*
 * Pooled controller pairing Resource models with ResourceView instances; everything it does comes
 * from the base class.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Resources;
using Zaltanix.Zombies.Views.Resources;

namespace Zaltanix.Zombies.Controllers.Resources {
	public class ResourcesUIController : PooledController<Resource, ResourceView> {
	}
}
