/*
 * Behavior tree action that fires a volley of attacks at every living fighter and room improvement
 * in one grid room, one target per skill trigger from the owner's view. OnStart gathers the
 * targets from the room at the skill's grid coordinates, registers OnSkillTrigger with the owner's
 * view and reads the shot count and cooldown from the skill. The callback deals each hit and
 * advances the shot counter. OnUpdate only re-sorts the targets by distance and polls that
 * counter, returning Running until all shots are taken. Both exits clear the callback and switch
 * the skill toggle back off.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class MultiAttackAction : Action
    {
        public SharedAIEntityController OwnerEntity;

        public BehaviorDesigner.Runtime.SharedBool DebugEnabled;
        public BehaviorDesigner.Runtime.SharedFloat Cooldown;

        CharacterView _ownerView;
        Model.Skills.Skill _ownerSkill;

        List<ITargeteable> _targets;

        /// <summary>
        /// Counts triggers received so far and is compared against the float _amountOfShoots, so a
        /// final value of 2.5 lets shots 0, 1 and 2 run before Success.
        /// </summary>
        int _currentShoot;
        float _amountOfShoots;
        int _currentTargetIdx;

        public override void OnStart()
        {
            _ownerView = OwnerEntity.Value.CharView;
            _ownerSkill = OwnerEntity.Value.Skill;
            _currentShoot = 0;

            _targets = new List<ITargeteable>();

            var room = _ownerView.BaseCampController.View.GetRoomViewFromGrid(_ownerSkill.GridTargetingX, _ownerSkill.GridTargetingY);

            // build from room
            for (int i = 0; i < room.Model.FightersCount; i++)
            {
                var character = _ownerView.CharacterController.FindView(room.Model.Fighters[i]);
                if (character != null && character.Health.IsAlive)
                    _targets.Add(character);
            }
            for (int i = 0; i < room.RoomImprovementViews.Count; i++)
            {
                RoomImprovementView improvement = room.RoomImprovementViews[i];
                if (improvement != null && improvement.Health.IsAlive)
                    _targets.Add(improvement);
            }

            _ownerView.MovementController.OnSkillToggle(true);
            _ownerView.SetOnSkillTrigger(OnSkillTrigger);

            // Skill value index 0 is the number of shots in the volley.
            _amountOfShoots = _ownerSkill.GetFinalValue(0);

            // Index 1 goes into the shared Cooldown so other tasks in the tree can read it.
            Cooldown.Value = _ownerSkill.GetFinalValue(1);

            _currentTargetIdx = 0;

            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
            // An empty room fails at once, undoing the skill toggle and the callback set in
            // OnStart.
            if (_targets.Count < 1)
            {
                _ownerView.MovementController.OnSkillToggle(false);
                _ownerView.CleanOnSkillTrigger();

                return TaskStatus.Failure;
            }


            // perform the attack on the closest target
            _ownerView.SightLogic.SortByDistance(_targets);

            // Returns on its first pass: Running while shots remain, or Failure if the owner has
            // died in the meantime.
            while (_currentShoot < _amountOfShoots)
            {
                if (!_ownerView.Health.IsAlive)
                {
                    _ownerView.MovementController.OnSkillToggle(false);
                    _ownerView.CleanOnSkillTrigger();
                    return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
                }
                return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
            }

            //until finished, return success
            _ownerView.MovementController.OnSkillToggle(false);
            _ownerView.CleanOnSkillTrigger();
            if (DebugEnabled.Value)
                Debug.Log("Finishing MultiAttackAction!");
            return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
        }

        private void OnSkillTrigger()
        {
            if (_targets.Count != 0)
            {
                // Cycles through the targets by shot number, over the list as last sorted; with 2
                // targets, shots 0, 1 and 2 hit indices 0, 1 and 0, each with multiplier 1.
                _currentTargetIdx = _currentShoot % _targets.Count;
                if (DebugEnabled.Value)
                    Debug.Log("Next targetIdx: " + _currentTargetIdx + ", currentShoot: " + _currentShoot + ", _targets.Count: " + _targets.Count);

                if (_currentTargetIdx >= 0)
                    _ownerView.AiController.PerformAttackLegacy(_targets[_currentTargetIdx].AiController, 1);
            }

            // Incremented even when there are no targets, so OnUpdate still reaches its shot
            // count.
            _currentShoot++;
        }
    }
}
