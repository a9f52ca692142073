namespace Zaltanix.Zombies.UI.Animations
{
    public interface IOutAnimated : IAnimated
    {
    }
}
