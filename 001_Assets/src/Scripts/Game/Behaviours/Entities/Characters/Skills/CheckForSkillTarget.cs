/*
 * Behavior tree action that keeps a skill-casting character Running until it has a valid skill
 * target. It then stores the target in SkillTargeteableEntity and clears IsSkillWaitingForTarget.
 * Nothing happens while the character is at or past its z-axis limit. With no enemy in sight, it
 * uses living targeteables in its room if that is the skill's target cell, or forces movement
 * there when idle. An obstacle as nearest enemy leads it to attack the door on its path. A visible
 * enemy outside the target cell is followed and attacked, and one inside the cell becomes the
 * target.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Zaltanix.Zombies.Model.Skills;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Views.Characters;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    public class CheckForSkillTarget : Action
    {
        public SharedAIEntityController OwnerEntity;
        public SharedAIEntityController SkillTargeteableEntity;
        public SharedBool IsSkillWaitingForTarget;
        public SharedBool DebugEnabled;

        private CharacterView _ownerView;
        private Skill _ownerSkill;
        
        private System.Collections.Generic.List<ITargeteable> _targets;

        public override void OnStart()
        {
            _ownerView = OwnerEntity.Value.CharView;
            _ownerSkill = OwnerEntity.Value.Skill;
            
            base.OnStart();
        }

        public override TaskStatus OnUpdate()
        {
			if (_ownerView.transform.position.z >= _ownerView.CharacterController.ZAxisLimit)
			{
				 return TaskStatus.Running;
			}
				
            var list = _ownerView.SightLogic.GetNearestEnemies(1, OwnerEntity.Value.OwnerTargeteable.Faction);

            if (list.Count < 1)
            {
                var roomView = _ownerView.BaseCampController.View.GetRoomViewFromWorld(_ownerView.transform.position);
                if (roomView != null)
                {
                    // Room targets are used only when the owner stands in the exact cell the skill
                    // aims at; the nearest of them by distance becomes the skill target and is
                    // also followed.
                    if (roomView.Model.X == _ownerSkill.GridTargetingX && roomView.Model.Y == _ownerSkill.GridTargetingY)
                    {
                        var listInRoom = roomView.GetAliveTargeteablesFromRoom(); 
                        if (listInRoom.Count > 0)
                        {
                            Debug.Log(_ownerView.name + ": Executing skill in the current room!");
                            _ownerView.SightLogic.SortByDistance(listInRoom);
                            _ownerView.MovementController.FollowTarget(listInRoom[0].Health.transform);
                            SkillTargeteableEntity.Value = listInRoom[0].AiController;
                            IsSkillWaitingForTarget.Value = false;
                            return TaskStatus.Success;
                        }
                    }
                    else
                    {
                        // Hack: si no esta en preattack y se encuentra ocioso es posible que esta forzado a seguir un objetivo por lo que no se mueve directamente a la posicion del skill
                        if (!_ownerView.AiController.IsAttacking && _ownerView.MovementController.Locomotion.State == Utils.Behaviours.AdvancedLocomotion.EState.Idle && _ownerView.MovementController.WaitingForSeeker == false)
                        {
                            // Movement is forced only when the owner is not attacking, locomotion
                            // is idle and it is not waiting for its seeker, so an entity already
                            // moving or fighting is left alone.
                            Debug.Log(_ownerView.AiController.name + "Forcing movement to target room to trigger skill");
                            int gridX = _ownerView.AiController.Skill.GridTargetingX;
                            int gridY = _ownerView.AiController.Skill.GridTargetingY;
                            _ownerView.AiController.CharView.SquadController.MoveCharacterToPositionInGrid(_ownerView.AiController.CharView, gridX, gridY);
                            return TaskStatus.Running;
                        }
                    }
                }
				
				// Reached when no room is found, the room has no living targets, or the
				// forced-move conditions fail; the task simply waits another frame.
				return TaskStatus.Running;
            }

            Frameworks.MVC.IUpdatableView updatableView = list[0] as Frameworks.MVC.IUpdatableView;
            // When the nearest sighted enemy is an obstacle, the owner has to break through the
            // door on its path before skill targeting can go on.
            if (list[0].TargeteableType == ETargeteableType.Obstacle)
            {
                Views.Obstacles.Static.DoorObstacleView nextDoorInPathView = _ownerView.MovementController.GetNextDoorInPath();
				// No next door means the path is clear; if the owner is already in the target cell
				// and no one is there, the skill is abandoned with Failure and its feedback is
				// hidden.
				if (nextDoorInPathView == null)
				{
					var roomView = _ownerView.BaseCampController.View.GetRoomViewFromWorld(_ownerView.transform.position);
					if (roomView != null && roomView.Model.X == _ownerSkill.GridTargetingX && roomView.Model.Y == _ownerSkill.GridTargetingY)
					{
						Debug.LogWarning(_ownerSkill.Template.id + " has arrived to target room but no one is in there");
						IsSkillWaitingForTarget.Value = false;
						_ownerView.AiController.Skill.OnSkillHideFeedback.Invoke();
						return TaskStatus.Failure;
					}
					return TaskStatus.Running;
				}
				Views.Obstacles.Static.DoorObstacleView doorFocused = (updatableView.GameObject).GetComponent<Views.Obstacles.Static.DoorObstacleView>();
                // A door other than the next one on the path is ignored and the task stays
                // Running; an obstacle that is not a door falls through and gets attacked.
                if (doorFocused != null && nextDoorInPathView.Model.Id != doorFocused.Model.Id)
                {
                    // Hack para que ignore puertas que no son las puertas en el camino a la habitacion del objetivo.
                    // No se me ocurre como solucionar esto siendo los spots centros de las habitaciones. 
                    return TaskStatus.Running;
                }

				if (_ownerView.MovementController.IsOnMovement == false)
				{
					// Hack: para destrabar del estado attack
					_ownerView.MovementController.ResumeAfterAttack();
				}
                _ownerView.AiController.StartAttack(list[0].AiController);
                return TaskStatus.Running;
            }
			
            // Invisible enemies are waited on rather than targeted.
            if (!list[0].IsVisible)
            {
                return TaskStatus.Running;
            }

            // An enemy outside the skill's target cell is engaged by normal attack, but only if
            // its Health reports it alive; the task stays Running either way.
            if (list[0].RoomGridX != _ownerSkill.GridTargetingX || list[0].RoomGridY != _ownerSkill.GridTargetingY)
            {
                Health health = updatableView.GameObject.GetComponent<Health>();

                if(health.IsAlive)
                {
                    _ownerView.MovementController.FollowTarget(health.transform);
                    _ownerView.AiController.StartAttack(list[0].AiController);
                }
                return TaskStatus.Running;
            }
			
            if (DebugEnabled.Value) { Debug.Log(_ownerView.name + ": Executing skill"); }
			
            // Success path: a visible enemy that is not an obstacle and stands in the target cell
            // becomes the skill target.
            SkillTargeteableEntity.Value = list[0].AiController;
            IsSkillWaitingForTarget.Value = false;

            return TaskStatus.Success;
        }
    }
}
