using System;
using zaltanix.corebase;
using zaltanix.coreserver.calls.inapp;

namespace zaltanix.inapp
{
    public interface IInAppSystem
    {
        void Purchase(InAppStaticModel inApp, string context, Action<CallInApp> onFinished);
    }
}
