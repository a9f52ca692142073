namespace Zaltanix.Zombies.Utils.Behaviours
{
    public interface IHoverable
    {
        void OnHoverStart();
        void OnHoverEnds();
    }
}
