using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.Items
{
    public interface IHealable
    {
        float ApplyHeal(ITargeteable source, float amount);
    }
}
