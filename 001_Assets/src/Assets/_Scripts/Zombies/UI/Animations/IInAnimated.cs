namespace Zaltanix.Zombies.UI.Animations
{
    public interface IInAnimated : IAnimated
    {
    }
}
