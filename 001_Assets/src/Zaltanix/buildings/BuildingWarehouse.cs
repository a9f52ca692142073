/*
 * Data warehouse for Building models whose reference resolution reports success without touching
 * the model.
 */
using zaltanix.corebase;
using UnityEngine;

namespace zaltanix.buildings
{
    public class BuildingWarehouse : DataWarehouse<Building>
    {
        protected override bool ResolveReferences(Building model)
        {
            return true;
        }
    }

}
