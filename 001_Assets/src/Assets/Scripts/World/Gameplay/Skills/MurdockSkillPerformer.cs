/*
 * Lobs a grenade to the centre of the targeted room and, when it lands, scatters damaging
 * fragments along the room's bottom row. Perform converts the room's middle sector to a world
 * point and derives the flight time from distance and the skill's grenade speed. The DOTween
 * sequence then waits briefly, stops movement and raises SkillToggle, fires the zero-damage main
 * grenade, and waits for the flight. It then launches the fragments, waits the same time again and
 * restores attacks and movement. Projectiles come from the "bullets" pool, and Initialize needs
 * the injected BaseCampController to reach mouseToGrid.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Gameplay.Items.Weapons;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Gameplay.Skills
{
    public class MurdockSkillPerformer : MonoBehaviour, ISkillPerformer, IInitializable
    {
        [Inject(Id = "bullets")] private PoolByType _bulletsPool;
        [Inject] private BaseCampController _baseCampController;
        private CharacterView _casterView;

        private RangedAttackPerformer _rangedAttackPerformer;

        private MouseToGrid _mouseToGrid;

        private Animator _animator;

        private float _granadeDamageSkill;

        private float _granadeSpeedSkill;

        private const string _bulletName = "granade";
        
        public void Initialize()
        {
            _casterView = GetComponent<CharacterView>();
            _rangedAttackPerformer = GetComponent<RangedAttackPerformer>();
            _animator = GetComponentInChildren<Animator>();
            _mouseToGrid = _baseCampController.View.mouseToGrid;
        }

        public void Perform()
        {
            // Attacks are blocked immediately, while movement is only stopped inside the sequence
            // after the first 0.1s wait.
            _casterView.AiController.CanAttack = false;

            var room = _casterView.Model.Skill.TargettedRoom;
            var roomCenterCoords = room.ReturnMiddleSectorCoordsInGrid();
            var centerPos = _mouseToGrid.ConvertToWorldPosition(roomCenterCoords, MouseToGrid.EPivotType.TopMiddle);
            // The target point is lowered by 0.4 world units from the room's top-middle pivot.
            centerPos.y -= 0.4f;
            // The throw starts at the first weapon pivot, or at the caster's position when there
            // are no pivots.
            var originPos = _casterView.WeaponPivots != null && _casterView.WeaponPivots.Count > 0 ? _casterView.WeaponPivots[0].position : _casterView.Position;
            // For example, a 6-unit throw at speed 3 gives a 2-second flight, which is used for
            // both waits below.
            var projectileTravelDuration = Vector3.Distance(originPos, centerPos) / _granadeSpeedSkill;

            var seq = DOTween.Sequence();
            seq.AppendInterval(0.1f);
            seq.AppendCallback(() =>
            {
                _casterView.MovementController.ToggleMovementLogic(false, false);
                _animator.SetBool("SkillToggle", true);
            });
            seq.AppendInterval(0.05f);
            // The main grenade deals 0 damage; only the fragments carry `_granadeDamageSkill`.
            seq.AppendCallback(() => FireGranade(originPos, centerPos, 0f));
            seq.AppendInterval(projectileTravelDuration);
            seq.AppendCallback(() =>
            {
                LaunchGranadeFragments(room, centerPos);
                _animator.SetBool("SkillToggle", false);
            });
            seq.AppendInterval(projectileTravelDuration);
            seq.AppendCallback(() =>
            {
                _casterView.AiController.CanAttack = true;
                _casterView.MovementController.ToggleMovementLogic(true, false);
            });
        }

        private Granade FireGranade(Vector3 originPosition, Vector3 targetPosition, float damage)
        {
            var granadeObject = _bulletsPool.Provide(_bulletName);
            // A missing pooled object is logged and null is returned; the callers here ignore the
            // return value.
            if (granadeObject == null)
            {
                Debug.LogError($"Failed to find a bullet named {_bulletName} in the bullets pool.");
                return null;
            }

            var granade = granadeObject.GetComponent<IProjectile>();
            if (granade == null)
            {
                Debug.LogError($"Object retrieved from the pool with type {_bulletName} has no Bullet component attached.");
                return null;
            }
            granade.Initialize();
            
            var granadeFragment = granade as Granade;

            // The pooled grenade's own speed is saved and restored after launching. The skill
            // speed therefore affects only this throw, provided FireToPosition reads GranadeSpeed
            // during the call.
            var tempGranadeSpeed = granadeFragment.GranadeSpeed;

            granadeFragment.GranadeSpeed = _granadeSpeedSkill;

            // Every launch targets z = -2.5, whatever z the caller passed.
            targetPosition.z = -2.5f;
            granade.FireToPosition(_casterView, originPosition, targetPosition, damage);

            granadeFragment.GranadeSpeed = tempGranadeSpeed;

            return granadeFragment;
        }

        private void LaunchGranadeFragments(RoomModel room, Vector3 centerPos)
        {
            // Fires two fragments per column of the room's bottom row, one unit left and one unit
            // right of each cell's bottom-middle point. A room 3 wide gives 6 fragments.
            for (var i = 0; i < room.Width; i++)
            {
                var targetCoords = _mouseToGrid.ConvertToWorldPosition(room.X + i, room.Y, MouseToGrid.EPivotType.BottomMiddle);
                FireGranade(centerPos, targetCoords + Vector3.right, _granadeDamageSkill);
                FireGranade(centerPos, targetCoords - Vector3.right, _granadeDamageSkill);
            }
        }

        public void Setup(Skill skill)
        {
            // Skill value 0 is fragment damage and value 1 is the grenade speed used for both the
            // flight time and the launch.
            _granadeDamageSkill = skill.GetFinalValue(0);
            _granadeSpeedSkill = skill.GetFinalValue(1);
        }
    }
}
