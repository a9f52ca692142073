/*
 * Tutorial step that hides the room menu and its widgets, fetched by name from the tutorial
 * controller's menu provider, then finishes without waiting for the menu callback.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.UI.Menus;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    [Tooltip("Cierra el RoomMenu")]
    public class CloseRoomMenu : FsmStateAction {
        public override void OnEnter() {
            var tutorialController = Owner.GetComponent<TutorialController>();
            tutorialController.menuProvider.GetMenu<RoomMenu>("UI_RoomMenu", (menu) => {
                // When the provider gives back no menu, nothing is hidden and the step still
                // finishes.
                if (menu == null) {
                    return;
                }
                menu.HideWidgets();
                menu.Hide();
            });
            Finish();
        }
    }
}
