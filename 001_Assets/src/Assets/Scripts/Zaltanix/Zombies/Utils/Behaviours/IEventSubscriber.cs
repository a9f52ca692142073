namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IEventSubscriber
    {
        bool IsSubscribed { get; }
        void SubscribeToEvents();
        void UnSubscribeToEvents();
    }
}
