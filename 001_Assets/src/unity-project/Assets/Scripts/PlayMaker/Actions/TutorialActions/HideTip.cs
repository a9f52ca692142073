/*
 * Hides the tutorial tip menu non-instantly through the owner's TutorialController and finishes at
 * once, not when the hide completes.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Hides the tutorial tip")]
	public class HideTip : FsmStateAction
	{
		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			UI.Menus.TutorialTipMenu tutorialTipMenu = controller.TutorialTipMenu;
			tutorialTipMenu.Hide(instant: false);
			Finish();
		}
	}
}
