/*
 * Skill step that holds its sequence for Duration seconds with Unity's WaitForSeconds, which
 * counts scaled game time, and logs when the wait starts and ends.
 */
using System.Collections;
using Zaltanix.Zombies.Model.Characters;
using UnityEngine;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public class WaitAction : SkillAction
    {
        protected float Duration { get; private set; }
        
        public WaitAction(Character source, SkillActionsSequence sequence, float duration) : base(source, sequence)
        {
            Duration = duration;
        }

        protected override IEnumerator PerformRoutine()
        {
            Debug.Log($"Waiting for {Duration} seconds");
            yield return new WaitForSeconds(Duration);
            Debug.Log("Wait finished.");
        }
    }
}
