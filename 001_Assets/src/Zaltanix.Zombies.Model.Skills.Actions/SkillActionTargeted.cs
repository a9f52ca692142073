/*
 * Base for skill steps aimed at one ITargeteable, kept as Target from construction;
 * ApplyStatusAction and DashAction build on it.
 */
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Skills;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public abstract class SkillActionTargeted : SkillAction
    {
        protected ITargeteable Target { get; private set; }
        
        protected SkillActionTargeted(Character source, SkillActionsSequence sequence, ITargeteable target) : base(source, sequence)
        {
            Target = target;
        }
    }
}
