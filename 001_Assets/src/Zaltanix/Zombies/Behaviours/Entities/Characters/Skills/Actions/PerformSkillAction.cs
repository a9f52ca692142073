/*
 * Behavior tree action that asks the owner entity to perform its skill once, when the task starts.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Zaltanix.Assets.Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
	public class PerformSkillAction : Action
	{
		public SharedAIEntityController OwnerEntity;

		public override void OnStart()
		{
			OwnerEntity.Value.PerformSkill();

			base.OnStart();
		}
	}
}
