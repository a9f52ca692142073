namespace Zaltanix.Messaging
{
    public interface IMessageBusEvent
    {
    }
}
