/*
 * Data warehouse for Inventory models with an injected item warehouse. Its ResolveReferences
 * reports success for every inventory and resolves nothing.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using UnityEngine;
using Zenject;

namespace zaltanix.corebase
{
    public class InventoryWarehouse : DataWarehouse<Inventory>
    {

        [Inject] protected IWarehouse<Item> itemsWarehouse;

        protected override bool ResolveReferences(Inventory model)
        {
            var result = true;

            return result;
        }

    }

}
