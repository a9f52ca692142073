namespace Zaltanix.Zombies.UI
{
    public interface IReactiveSubscriber
    {
        bool IsSubscribed { get; }
        void Subscribe();
        void Unsubscribe();
    }
}
