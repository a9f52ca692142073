using System;
using Zaltanix.Core.Analytics;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.inapp;
using Zenject;

namespace zaltanix.inapp
{
    public class InGameSystem : IInGameSystem
    {
        [Inject] private UserController _userController;
        [Inject] private CallFactory _callFactory;
        [Inject] private IAnalyticsProvider _analyticsProvider;

        public void Purchase(InGameStaticModel inGame, string context, Action<PURCHASE_RESULT> onFinished)
        {
            if (_userController.GetResourceAmount(inGame.resource) < inGame.amount)
            {
                onFinished?.Invoke(PURCHASE_RESULT.FAIL);
                return;
            }

            CallInGamePurchase call = _callFactory.Create<CallInGamePurchase>();
            call.InGameId = inGame.id;
            call.Call(reply =>
            {
                _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Sink, context, inGame.id, inGame.amount, inGame.resource));
                _analyticsProvider.SendEvent(new ResourceEvent(ResourceEvent.EType.Source, context, inGame.id, inGame.amount_result, inGame.result_resource));
                onFinished?.Invoke(PURCHASE_RESULT.SUCCESS);
            }, reply => onFinished?.Invoke(PURCHASE_RESULT.FAIL));
        }
    }
}
