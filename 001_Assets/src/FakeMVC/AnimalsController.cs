/*
 * Pooled controller that pairs Animal models with AnimalView views.
 */
using Zaltanix.Frameworks.MVC;

namespace Zaltanix.Test.MVC
{
    public class AnimalsController : PooledController<Animal, AnimalView> {}
}
