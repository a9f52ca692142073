using System;
using Billing;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using Zenject;

namespace zaltanix.inapp
{
    public class SalesSystem : ISalesSystem
    {
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;
        [Inject] private IWarehouse<ISale> _salesWarehouse;
        [Inject] private SaleFactory _saleFactory;
        [Inject] private CallFactory _callFactory;

        public void Purchase(string saleId, Action<CallPurchaseSale> onSuccess, Action onError)
        {
            ISale sale = _salesWarehouse.Find(saleId);
            if (sale == null || sale.InApp == null)
            {
                onError?.Invoke();
                return;
            }

            Store.Purchase(sale.InApp.sku, purchase =>
            {
                if (!purchase.Paid)
                {
                    onError?.Invoke();
                    return;
                }

                CallPurchaseSale call = _callFactory.Create<CallPurchaseSale>();
                call.SaleId = saleId;
                call.AddParameter("receipt", purchase.Receipt);
                call.Call(reply =>
                {
                    RefreshWarehouses();
                    onSuccess?.Invoke(call);
                }, reply => onError?.Invoke());
            });
        }

        public void RefreshWarehouses()
        {
            _salesWarehouse.Clear();
            foreach (string saleId in _gameDynamicModel.Sales)
            {
                SaleDynamicModel data = _gameDynamicModel.GetSale(saleId);
                if (data == null)
                {
                    continue;
                }

                ISale sale = _saleFactory.Create();
                sale.AssociateWith(data);
                _salesWarehouse.Register(saleId, sale);
            }
            _salesWarehouse.ResolveAllReferences();
        }
    }
}
