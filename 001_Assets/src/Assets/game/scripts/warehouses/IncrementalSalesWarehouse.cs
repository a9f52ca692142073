/*
 * Data warehouse for IIncrementalSale models. Its ResolveReferences override reports success for
 * every model and changes nothing.
 */
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using zaltanix.corebase;
using UnityEngine;

namespace Zaltanix.Game.Scripts.Warehouses
{
    public class IncrementalSalesWarehouse:DataWarehouse<IIncrementalSale>
    {
        protected override bool ResolveReferences(IIncrementalSale model)
        {
            return true;
        }
    }

}
