using Zaltanix.Messaging;

namespace zaltanix.corebase
{
    public struct SyncErrorEvent : IMessageBusEvent
    {
    }
}
