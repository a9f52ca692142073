/*
 * Tutorial action that waits until a named UI element reaches the wanted visibility, checking on
 * each update.
 */
using DoozyUI;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions {
    [ActionCategory("Tutorial")]
    public class WaitUntilElementVisible: FsmStateAction {
        public FsmString elementName;
        public FsmBool shouldBeVisible;
        private UIElement _element;

        public override void Reset() {
            _element = null;
        }

        public override void OnEnter() {
            var elements = UIManager.GetUiElements(elementName.Value);
            // Only the first element registered under the name is watched; when none is found,
            // _element stays null and the action never finishes.
            _element = elements != null && elements.Count > 0 ? elements[0] : null;
        }

        public override void OnUpdate() {
			if (_element != null && _element.isVisible == shouldBeVisible.Value) {
                Finish();
            }
        }

        public override void OnExit() {
            _element = null;
        }
    }
}
