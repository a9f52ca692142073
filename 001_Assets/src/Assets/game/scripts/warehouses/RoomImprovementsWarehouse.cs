/*
 * Warehouse for room improvements, whose ResolveReferences reports every model as resolved without
 * lookups.
 */
#region

using Zaltanix.Zombies.Model.Rooms.Improvements;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class RoomImprovementsWarehouse : zaltanix.corebase.DataWarehouse<RoomImprovement>
    {
        protected override bool ResolveReferences(RoomImprovement model)
        {
            return true;
        }
    }
}
