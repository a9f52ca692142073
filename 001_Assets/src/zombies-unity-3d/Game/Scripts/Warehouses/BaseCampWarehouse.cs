/*
 * Holds base camp models and exposes an injected room warehouse to subclasses. Its own resolution
 * links nothing and always reports success.
 */
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zenject;

namespace Zaltanix.Zombies.Warehouses
{
    public class BaseCampWarehouse : DataWarehouse<BaseCamp>
    {
        [Inject] protected IWarehouse<Zaltanix.Zombies.Model.Rooms.RoomModel> roomsWarehouse;

        protected override bool ResolveReferences(BaseCamp model)
        {
            bool result = true;

            return result;
        }
    }
}
