using Zaltanix.Messaging;

namespace zaltanix.coreserver.calls
{
    public class OnCallAnotherDeviceError : IMessageBusEvent
    {
    }
}
