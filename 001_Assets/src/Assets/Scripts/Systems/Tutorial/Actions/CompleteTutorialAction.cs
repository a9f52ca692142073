/*
 * PlayMaker action that marks the whole tutorial complete when its state is entered, then finishes
 * the state at once.
 */
using Zaltanix.Zombies.Utils.Injection;
using HutongGames.PlayMaker;
using Zenject;

namespace Zaltanix.Zombies.Systems.Tutorial.Actions
{
    [ActionCategory("Tutorial")]
    public class CompleteTutorialAction : FsmStateAction
    {
        [Inject]
        private TutorialSystem _tutorialSystem;

        public override void OnEnter()
        {
            // Fields are filled on each entry through the shared container, before _tutorialSystem
            // is used.
            InjectionSystem.Zenject.Inject(this);

            _tutorialSystem.CompleteTutorial();

            Finish();
        }
    }
}
