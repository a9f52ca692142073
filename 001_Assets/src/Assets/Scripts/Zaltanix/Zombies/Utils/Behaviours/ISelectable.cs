namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface ISelectable
    {
        bool IsSelected { get; }
        void Select();
        void Deselect();
    }
}
