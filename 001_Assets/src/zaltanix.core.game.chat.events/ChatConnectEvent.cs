using Zaltanix.Messaging;

namespace zaltanix.core.game.chat.events
{
    public class ChatConnectEvent : IMessageBusEvent
    {
    }
}
