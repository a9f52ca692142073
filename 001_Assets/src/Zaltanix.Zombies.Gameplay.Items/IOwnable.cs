using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.Items
{
    public interface IOwnable
    {
        ITargeteable Owner { get; }
    }
}
