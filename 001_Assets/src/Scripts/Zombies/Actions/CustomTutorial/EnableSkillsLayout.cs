/*
 * Tutorial action that turns on the skills layout of the gameplay menu and then finishes.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class EnableSkillsLayout : FsmStateAction {
        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var menuProvider = tutorialController.menuProvider;
            menuProvider.GetMenu<GameplayMenu>("UI_GameplayMenu", (menu) => {
                menu.EnableSkillsLayout();
            });

            // Finish follows the menu request and does not wait for the callback to run.
            Finish();
        }
    }
}
