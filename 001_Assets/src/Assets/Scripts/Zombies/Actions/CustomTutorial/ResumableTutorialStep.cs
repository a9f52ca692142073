/*
 * Tutorial marker action whose step index tells where the tutorial can be resumed; entering it
 * only finishes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Permite retomar el tutorial por este paso")]
    public class ResumableTutorialStep : FsmStateAction {
        [Tooltip("Indice del paso para determinar por que paso se retoma el tutorial")]
        public FsmInt tutorialStep;

        public override void Reset() {
            tutorialStep = -1;
        }

        public override void OnEnter() {
            Finish();
        }

        /// <summary>
        /// The base version never resumes, and SkipTutorialStep does nothing; both are virtual, so
        /// a derived action can change that.
        /// </summary>
        public virtual bool ShouldResume() {
            return false;
        }

        public virtual void SkipTutorialStep() {
            return;
        }
    }
}
