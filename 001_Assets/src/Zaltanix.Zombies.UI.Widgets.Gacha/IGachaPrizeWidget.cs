using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils.Behaviours;

namespace Zaltanix.Zombies.UI.Widgets.Gacha
{
    public interface IGachaPrizeWidget : IUpdatableView
    {
        ERarity Rarity { get; }

        bool IsRevealed { get; }

        void Reveal();
    }
}
