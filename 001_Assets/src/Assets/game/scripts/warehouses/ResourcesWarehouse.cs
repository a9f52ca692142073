/*
 * Warehouse for resources, whose ResolveReferences reports every model as resolved without
 * lookups.
 */
#region

using Zaltanix.Zombies.Model.Resources;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class ResourcesWarehouse : zaltanix.corebase.DataWarehouse<Resource>
    {
        protected override bool ResolveReferences(Resource model)
        {
            return true;
        }
    }
}
