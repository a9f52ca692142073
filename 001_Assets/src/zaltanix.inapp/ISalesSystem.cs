using System;
using Zaltanix.Core.Game.Server.Calls.InApp.Sales;

namespace zaltanix.inapp
{
    public interface ISalesSystem
    {
        void Purchase(string saleId, Action<CallPurchaseSale> onSuccess, Action onError);

        void RefreshWarehouses();
    }
}
