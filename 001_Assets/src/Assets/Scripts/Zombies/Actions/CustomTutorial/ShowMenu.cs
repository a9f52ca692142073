/*
 * Tutorial action that fetches a menu by name and then either initializes and shows it or hides
 * it, finishing without waiting for the menu callback.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    public class ShowMenu : FsmStateAction {
        public FsmString menuName;
        public FsmBool shouldShow;
        public FsmBool isInstantly;

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            tutorialController.menuProvider.GetMenu<Menu>(menuName.Value, (menu) => {
                if (shouldShow.Value) {
                    menu.Initialize();
                    // isInstantly applies to both branches, to Show here and to Hide below.
                    menu.Show(isInstantly.Value);
                } else {
                    menu.Hide(isInstantly.Value);
                }
            });
            Finish();
        }
    }
}
