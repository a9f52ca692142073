/*
 * Stores progressLevel on the owner's TutorialController and finishes. ProgressResumeStep compares
 * the controller's GetProgress value against its own limit.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	public class SetTutorialProgress : FsmStateAction
	{
		public FsmInt progressLevel;

		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			controller.SetProgress(progressLevel.Value);
            Finish();
		}

		public override void OnUpdate()
		{
		}
	}
}
