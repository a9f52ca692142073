namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IInitializable
    {
        void Initialize();
    }
}
