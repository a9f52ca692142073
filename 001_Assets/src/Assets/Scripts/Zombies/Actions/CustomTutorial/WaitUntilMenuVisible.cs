/*
 * Tutorial action that waits, checking on each update, until a named menu's visibility matches
 * shouldBeVisible.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    public class WaitUntilMenuVisible : FsmStateAction {
        public FsmString menuName;
        public FsmBool shouldBeVisible;
        private Menu _menu;

        public override void Reset() {
            _menu = null;
        }

        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            tutorialController.menuProvider.GetMenu<Menu>(menuName.Value, (menu) => {
                // Until the provider hands the menu to this callback, _menu is null and OnUpdate
                // keeps waiting.
                _menu = menu;
            });
        }

        public override void OnUpdate() {
            if (_menu != null && _menu.IsVisible == shouldBeVisible.Value) {
                Finish();
            }
        }

        public override void OnExit() {
            // Cleared on exit so that a later entry does not test the previous menu.
            _menu = null;
        }
    }
}
