/*
 * Hides the tutorial hand widget with a non-instant hide, then finishes the action without waiting
 * for the hide to complete.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Hides the tutorial hand")]
	public class HideHand : FsmStateAction
	{
		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			UI.Widgets.HandWidget handWidget = controller.TutorialHandWidget;
			handWidget.Hide(instant: false);
			Finish();
		}
	}
}
