using Zaltanix.Messaging;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    public class Event : IMessageBusEvent
    {
    }
}
