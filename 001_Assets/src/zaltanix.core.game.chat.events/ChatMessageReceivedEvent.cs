using zaltanix.core.game.chat;
using Zaltanix.Messaging;

namespace zaltanix.core.game.chat.events
{
    public class ChatMessageReceivedEvent : IMessageBusEvent
    {
        public string[] Senders;
        public IChatMessage[] Messages;
    }
}
