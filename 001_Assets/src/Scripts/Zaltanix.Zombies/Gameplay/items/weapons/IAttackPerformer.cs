using Zaltanix.Zombies.Model.Skills.Actions;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public interface IAttackPerformer
    {
        void Attack(ITargeteable source, ITargeteable target, int damage);
    }
}
