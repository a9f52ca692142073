/*
 * Sets up the sales model: the sales system and two warehouses as shared singletons reachable
 * through their interfaces, and two factories that build a fresh sale object on each call.
 */
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Game.Scripts.Warehouses;
using Zaltanix.Zombies.Model.Sales;
using Sale = Zaltanix.Zombies.Model.Sales.Sale;
using Zaltanix.Zombies.Warehouses;
using zaltanix.inapp;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DISalesInstaller : MonoInstaller
    {
        public override void InstallBindings() {
            Container.BindAllInterfacesAndSelf<SalesSystem>().To<SalesSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<SaleWarehouse>().To<SaleWarehouse>().AsSingle();
            Container.BindFactory<ISale, SaleFactory>().To<Sale>();
            Container.BindAllInterfacesAndSelf<IncrementalSalesWarehouse>().To<IncrementalSalesWarehouse>().AsSingle();
            Container.BindFactory<IIncrementalSale, IncrementalSaleFactory>().To<IncrementalSale>();
        }
    }
}
