using System;
using zaltanix.corebase;

namespace zaltanix.inapp
{
    public interface IInGameSystem
    {
        void Purchase(InGameStaticModel inGame, string context, Action<PURCHASE_RESULT> onFinished);
    }
}
