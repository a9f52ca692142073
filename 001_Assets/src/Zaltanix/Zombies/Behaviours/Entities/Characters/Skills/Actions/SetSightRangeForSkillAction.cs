using Action = BehaviorDesigner.Runtime.Tasks.Action;
using UnityEngine;

namespace Zaltanix.Zombies.Behaviours.Entities.Characters.Skills.Actions
{
    /// <summary>
    /// On start, sets the sight range to skill value 0 when SetRangeForSkill is true. Otherwise it
    /// uses the character's range for its current level.
    /// </summary>
    public class SetSightRangeForSkillAction : Action
    {
        public SharedAIEntityController OwnerEntity;
        public BehaviorDesigner.Runtime.SharedBool DebugEnabled;

        public bool SetRangeForSkill;

        public override void OnStart()
        {
            float newSightRange = 0;

            // setting up the free sight range to the max range of the skill (no obstacles) or to back its own natural sight range
            if (SetRangeForSkill)
            {
                newSightRange = OwnerEntity.Value.Skill.GetFinalValue(0);
            }
            else
            {
                var model = OwnerEntity.Value.CharView.Model;
                newSightRange = model.GetRangeOfSight(model.Level);
            }

            // Applied to the entity sight whichever branch ran.
            OwnerEntity.Value.EntitySight.SetRangeOfSight(newSightRange);

            if (DebugEnabled.Value)
                Debug.Log($"{OwnerEntity.Value.name}: Changed sight range to {newSightRange}");
            base.OnStart();
        }
    }

}
