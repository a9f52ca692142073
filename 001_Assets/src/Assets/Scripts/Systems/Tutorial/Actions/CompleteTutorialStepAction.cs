/*
 * PlayMaker action that passes the step number set on the state to TutorialSystem on entry, then
 * finishes immediately.
 */
using Zaltanix.Zombies.Utils.Injection;
using HutongGames.PlayMaker;
using Zenject;

namespace Zaltanix.Zombies.Systems.Tutorial.Actions
{
    [ActionCategory("Tutorial")]
    public class CompleteTutorialStepAction : FsmStateAction
    {
        [Inject]
        private TutorialSystem _tutorialSystem;

        public FsmInt step;

        public override void OnEnter()
        {
            // Injection runs on each entry, before _tutorialSystem is read.
            InjectionSystem.Zenject.Inject(this);

            _tutorialSystem.CompleteTutorialStep(step.Value);

            Finish();
        }
    }
}
