/*
 * A popup is not stacked as a regular menu. After the base show or hide, it calls StackPopup or
 * PopPopupMenu on uo when uo is set, and the close button just hides it.
 */
namespace Zaltanix.Zombies.UI.Menus {
    public class PopupMenu : Menu {
        protected override bool NeedToBeStacked {
            get {
                return false;
            }
        }

        public override void Show(bool instant = false) {
            base.Show(instant);
            if (uo != null) {
                uo.StackPopup(this);
            }
        }

        protected override void ShowMenu()  {}

        public override void Hide(bool instant = false) {
            base.Hide(instant);
            if (uo != null) {
                uo.PopPopupMenu();
            }
        }

        protected override void HideMenu() {}

        protected override void InitializeMenu() {}

        protected override void CleanMenu() {}

        public override void OnCloseButtonClick() {
            Hide();
        }
    }
}
