/*
 * Pooled controller that pairs Laser models with LaserView views.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Test.MVC
{
    public class LaserController : PooledController<Laser, LaserView> {}
}
