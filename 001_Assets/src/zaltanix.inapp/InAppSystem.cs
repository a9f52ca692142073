using System;
using Billing;
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using Zenject;

namespace zaltanix.inapp
{
    public class InAppSystem : IInAppSystem
    {
        public const int ResultCanceled = -1;
        public const int ResultError = 2;

        [Inject] private CallFactory _callFactory;
        [Inject] private IAnalyticsProvider _analyticsProvider;

        public void Purchase(InAppStaticModel inApp, string context, Action<CallInApp> onFinished)
        {
            CallInApp call = _callFactory.Create<CallInApp>();
            Store.Purchase(inApp.sku, purchase =>
            {
                if (!purchase.Paid)
                {
                    call.result = ResultCanceled;
                    onFinished?.Invoke(call);
                    return;
                }

                call.Sku = purchase.Sku;
                call.Receipt = purchase.Receipt;
                call.Call(reply =>
                {
                    _analyticsProvider.SendEvent(new DesignEvent(inApp.id, null, new[] { "InApp", context, "Purchased" }));
                    onFinished?.Invoke(call);
                }, reply =>
                {
                    call.result = ResultError;
                    onFinished?.Invoke(call);
                });
            });
        }
    }
}
