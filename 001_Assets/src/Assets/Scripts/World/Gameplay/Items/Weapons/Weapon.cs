/*
 * Forwards attacks to the IAttackPerformer on the same GameObject and passes the nearest
 * ITargeteable parent as the source. The owner and performer are resolved in OnEnable, and again
 * on Attack if the owner is still missing.
 */
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Items.Weapons
{
    public class Weapon : MonoBehaviour, IOwnable
    {
        public ITargeteable Owner { get; private set; }

        private IAttackPerformer _attackPerformer;

        public void Attack(ITargeteable target, int damage)
        {
            if (Owner == null)
                Setup();

            // With no performer on the object, the attack is dropped without any effect.
            if (_attackPerformer == null)
                return;

            _attackPerformer.Attack(Owner, target, damage);
        }

        private void OnEnable()
        {
            Setup();
        }

        private void Setup()
        {
            // Owner is reassigned on every Setup call, so it follows the current parent chain each
            // time the object is enabled.
            Owner = GetComponentInParent<ITargeteable>();

            if (_attackPerformer == null)
                _attackPerformer = GetComponent<IAttackPerformer>();
        }
    }
}
