/*
 * Tutorial action that disables the widgets of the main and base camp menus, keeps only the main
 * menu's build button on, and finishes without waiting for the menu callbacks.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("CustomTutorial")]
    public class DisableMainMenuWidgets : FsmStateAction {
        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            var menuProvider = tutorialController.menuProvider;
            menuProvider.GetMenu<MainMenu>("UI_MainMenu", (menu) => {
                menu.DisableWidgets();
                // Enabled after the bulk disable, so the build button is the one main menu control
                // left on.
                menu.EnableBuildButton();
            });
            menuProvider.GetMenu<BaseCampMenu>("UI_BaseCampMenu", (menu) => {
                menu.DisableWidgets();
            });

            Finish();
        }
    }
}
