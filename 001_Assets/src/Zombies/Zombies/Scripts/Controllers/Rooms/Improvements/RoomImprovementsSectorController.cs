/*
 * Returns every sector marker to its pool: FreeAllViews walks the pool's element list and frees
 * each element's scene object.
 */
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;

namespace Zaltanix.Zombies.Controllers.Rooms.Improvements
{
    public class RoomImprovementsSectorController : GenericPooledController
    {
        public void FreeAllViews()
        {
            for (var i = 0; i < Pool.pooledElements.Count; i++)
            {
                Pool.Free(Pool.pooledElements[i].SceneObject);
            }
        }
    }
}
