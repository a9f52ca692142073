/*
 * Hides the tutorial dialog menu through the owner's TutorialController, passing false to Hide,
 * and finishes immediately.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Hides the dialog menu")]
	public class HideDialog : FsmStateAction
	{
		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			UI.Menus.DialogMenu dialogMenu = controller.DialogMenu;
			dialogMenu.Hide(false);
			Finish();
		}
	}
}
