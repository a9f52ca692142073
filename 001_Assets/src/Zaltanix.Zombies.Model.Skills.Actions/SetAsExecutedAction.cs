/*
 * Skill step that signals success by invoking the stored callback with true. This class never
 * passes false. Where it sits in a sequence decides when the caller is told the skill ran.
 */
using System;
using System.Collections;
using Zaltanix.Zombies.Controllers.Agents;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Rooms;
using Zenject;
using Zaltanix.Zombies.Model.Skills;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class SetAsExecutedAction : SkillAction
    {
        private Action<bool> _onExecuteSuccess;
        public SetAsExecutedAction(Character source, SkillActionsSequence sequence, Action<bool> onExecuteSuccess) : base(source, sequence)
        {
            _onExecuteSuccess = onExecuteSuccess;
        }

        protected override IEnumerator PerformRoutine()
        {
            _onExecuteSuccess.Invoke(true);
            yield return null;
        }
    }
}
