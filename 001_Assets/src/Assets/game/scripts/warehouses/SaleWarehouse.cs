/*
 * Adds a featured gacha spin to sale resolution: after the base resolution, a Sale that names a
 * featured spin gets the spin template, its sprite loaded by texture name, that texture name, and
 * the spin id as its name key.
 */
#region

using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Game.Scripts.Warehouses;
using Zaltanix.Zombies.Model.Gachas;
using Zaltanix.Zombies.Model.Sales;
using Sale = Zaltanix.Zombies.Model.Sales.Sale;
using UnityEngine;

#endregion

namespace Zaltanix.Zombies.Warehouses
{
    public class SaleWarehouse : SalesWarehouse
    {
        [Zenject.Inject] private IAssetProvider _assetProvider;
        protected override bool ResolveReferences(ISale model)
        {
            // The base result is kept and returned at the end, unless a Sale-specific check below
            // returns false first.
            var resolved = base.ResolveReferences(model);
            var sale = model as Sale;

            // Models that are not this Sale type never resolve.
            if (sale == null)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(sale.Data.featured_spin))
            {
                var gachaSpinStaticModel = gameStaticModel.GetGachaSpin(sale.Data.featured_spin) as GachaSpinStaticModel;

                // An unknown spin id, or a template that is not a GachaSpinStaticModel, fails
                // resolution.
                if (gachaSpinStaticModel == null)
                {
                    return false;
                }

                sale.Gacha = gachaSpinStaticModel;
                sale.FeaturedSpinImage = _assetProvider.ProvideResourceByName<Sprite>(gachaSpinStaticModel.texture);
                sale.FeaturedSpinImageName = gachaSpinStaticModel.texture;
                sale.FeaturedSpinNameKey = gachaSpinStaticModel.id;
            }

            return resolved;
        }
    }
}
