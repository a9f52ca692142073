using Zaltanix.Zombies.Model.Skills.Actions;
using UnityEngine;

namespace Zaltanix.Zombies.Gameplay
{
    public interface IProjectile
    {
        void Initialize();
        void FireToTarget(ITargeteable source, Vector3 origin, ITargeteable target, float damage);
        void FireInDirection(ITargeteable source, Vector3 origin, Vector3 direction, float damage);
        void FireToPosition(ITargeteable source, Vector3 origin, Vector3 position, float damage);
    }
}
