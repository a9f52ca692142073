using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.Items
{
    public interface IDamageable
    {
        float ApplyDamage(ITargeteable source, float damage);
    }
}
