namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IStateValidable
    {
        bool IsValid { get; }
        void AsValid();
        void AsInvalid();
        void ResetState();
    }
}
