using Zaltanix.Messaging;

namespace zaltanix.game.remotepush
{
    public class EventRequestToken : IMessageBusEvent
    {
    }
}
