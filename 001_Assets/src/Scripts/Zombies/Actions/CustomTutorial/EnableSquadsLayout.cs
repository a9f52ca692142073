/*
 * Tutorial action that turns on the squads layout of the gameplay menu and then finishes.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class EnableSquadsLayout : FsmStateAction {
        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var menuProvider = tutorialController.menuProvider;
            menuProvider.GetMenu<GameplayMenu>("UI_GameplayMenu", (menu) => {
                menu.EnableSquadsLayout();
            });

            // Finish follows the menu request and does not wait for the callback to run.
            Finish();
        }
    }
}
