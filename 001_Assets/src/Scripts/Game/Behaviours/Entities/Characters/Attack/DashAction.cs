/*
 * Dashes the owner character toward a target in the room its skill targets, using a DOTween move.
 * OnStart reads the dash speed from the skill's final value at index 0 and collects the living
 * targeteables in the room at the skill's grid cell, sorted by distance. It picks the nearest
 * ranged character, or the nearest of all if none is ranged. During the dash the core collider is
 * off and movement is in skill mode. Each tween update re-aims at the target, and OnUpdate
 * restores both settings once the tween callback flags arrival.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Views.Characters;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Attack
{
    public class DashAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        private float _dashSpeed;
        private CharacterView _ownerView;
        private Tweener _moveTweener;
        private Skill _ownerSkill;
        private Model.Skills.Actions.ITargeteable _target;
        /// <summary>
        /// Set only by OnDashTweenUpdate; OnUpdate keeps the task Running until it becomes true.
        /// </summary>
        private bool _arrivedToDestination;
        
        public override void OnStart()
        {
            _dashSpeed = OwnerEntity.Value.Skill.GetFinalValue(0);
            _ownerView = OwnerEntity.Value.CharView;
            _ownerSkill = OwnerEntity.Value.Skill;
            _arrivedToDestination = false;
            _moveTweener = null;

            var characters = new System.Collections.Generic.List<Model.Skills.Actions.ITargeteable>();

            var roomView = _ownerView.BaseCampController.View.GetRoomViewFromGrid(_ownerSkill.GridTargetingX, _ownerSkill.GridTargetingY);
            if (roomView != null)
            {
                // Only a room whose model coordinates exactly match the skill's grid target
                // supplies targets; otherwise the list stays empty and no dash starts.
                if (roomView.Model.X == _ownerSkill.GridTargetingX && roomView.Model.Y == _ownerSkill.GridTargetingY)
                {
                    characters = roomView.GetAliveTargeteablesFromRoom();

                    if (characters.Count > 0)
                    {
                        _ownerView.SightLogic.SortByDistance(characters);
                    }
                }
            }
            else
            {
                return;
            }

            _target = null;
            // These early returns leave _moveTweener null, so OnUpdate reports Failure when no
            // room or no target was found.
            if (characters.Count == 0)
            {
                return;
            }
            
            if (characters.Count != 0)
            {
                for (int i = 0; i < characters.Count; i++)
                {
                    Frameworks.MVC.IUpdatableView updatableView = characters[i] as Frameworks.MVC.IUpdatableView;
                    CharacterView character = updatableView.GameObject.GetComponent<CharacterView>();
                    
                    if (character == null)
                    {
                        continue;
                    }
                    
                    if (character.Model.AttackType == Model.Combat.Damage.EAttackType.RANGED)
                    {
                        _target = characters[i];
                        break;
                    }
                }

                if (_target == null)
                {
                    _target = characters[0];
                }
                
                _ownerView.CoreCollider.enabled = false;
                _ownerView.MovementController.OnSkillToggle(true);

                // Duration is distance over speed, so with linear easing the move runs at constant
                // dash speed; for example, 12 units at speed 4 gives a 3 second tween.
                var duration = Vector3.Distance(_ownerView.transform.position, _target.Position) / _dashSpeed;
                _moveTweener = _ownerView.transform.DOMove(_target.Position, duration).SetEase(Ease.Linear).OnUpdate(OnDashTweenUpdate);
                _moveTweener.Play();
            }
            
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            if (_moveTweener == null)
            {
                return TaskStatus.Failure;
            }

            while (!_arrivedToDestination)
            {
                return TaskStatus.Running;
            }
            
            _moveTweener.Kill();
            _moveTweener = null;
            _ownerView.MovementController.OnSkillToggle(false);
            _ownerView.CoreCollider.enabled = true;
            
            return TaskStatus.Success;
        }

        private void OnDashTweenUpdate()
        {
            // Arrival uses only the x gap, compared with 1.5 times the owner's attack range at its
            // level; with range 2 the dash ends once the gap on x is under 3 units.
            if (Mathf.Abs(_ownerView.transform.position.x - _target.Position.x) < _ownerView.Model.GetRangeOfAttack(_ownerView.Model.Level) * 1.5f)
            {
                _arrivedToDestination = true;
                return;
            }
            
            // Moves the tween's end point to the target's current position and recomputes the
            // duration from the remaining distance, so the speed stays constant while the target
            // moves.
            _moveTweener.ChangeEndValue(_target.Position, Vector3.Distance(_ownerView.transform.position, _target.Position) / _dashSpeed, true);
        }
    }
}
