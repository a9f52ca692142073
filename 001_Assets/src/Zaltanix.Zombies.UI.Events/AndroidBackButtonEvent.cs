using Zaltanix.Messaging;

namespace Zaltanix.Zombies.UI.Events
{
    public class AndroidBackButtonEvent : IMessageBusEvent
    {
    }
}
