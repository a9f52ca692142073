using DG.Tweening;

namespace Zaltanix.Zombies.UI.Animations
{
    public interface IAnimated
    {
        Sequence Animation();
    }
}
