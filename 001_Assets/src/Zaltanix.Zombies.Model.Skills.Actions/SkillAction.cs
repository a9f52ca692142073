/*
 * Base for every skill step. A subclass supplies PerformRoutine, and Perform launches it through
 * CoroutinesPool, wrapped so that IsCompleted turns true only after the routine has run.
 * SkillActionsSequence polls IsCompleted to run its steps one after another.
 */
using System.Collections;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Utils;
using Zenject;

namespace Zaltanix.Zombies.Model.Skills.Actions
{
    public abstract class SkillAction
    {
        /// <summary>
        /// Set only by Zenject injection; actions built through SkillActionsSequence are injected
        /// before they run.
        /// </summary>
        [Inject] protected CharactersController charactersController;
        public SkillActionsSequence Sequence { get; private set; }
        public bool IsCompleted { get; private set; }
        protected Character Source { get; private set; }

        protected abstract IEnumerator PerformRoutine();

        /// <summary>
        /// Leaves Sequence null; the root SkillActionsSequence uses this overload.
        /// </summary>
        protected SkillAction(Character source) 
        {
            Source = source;
        }
        
        protected SkillAction(Character source,SkillActionsSequence sequence)
        {
            Source = source;
            Sequence = sequence;
        }

        public void Perform()
        {
            CoroutinesPool.Instance.Launch(PerformRoutineInternal());
        }

        private IEnumerator PerformRoutineInternal()
        {
            // Reset at start so a second Perform is not seen as already finished.
            IsCompleted = false;
            // The subclass routine is yielded as a nested enumerator, so the completed flag is set
            // only after it ends.
            yield return PerformRoutine();
            IsCompleted = true;
        }
    }
}
