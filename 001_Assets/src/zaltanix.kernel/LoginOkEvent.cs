using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    public class LoginOkEvent : IMessageBusEvent
    {
    }
}
