/*
 * Returns false when the controller's tutorial progress is past maxProgressLevel or equals 100000.
 * Otherwise, or when the owner or controller is missing, it returns true.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("MainTutorialResume")]
	public class ProgressResumeStep : ResumableTutorialStep
	{
		public FsmInt maxProgressLevel;

		public override bool ShouldResume()
		{
			if (Owner == null)
			{
				return true;
			}

			TutorialController controller = Owner.GetComponent<TutorialController>();

			if (controller == null)
			{
				return true;
			}

			int lastKnownProgressLevel = controller.GetProgress();

			// The comparison is strict, so progress equal to maxProgressLevel still returns true.
			if (lastKnownProgressLevel > maxProgressLevel.Value || 
				lastKnownProgressLevel == 100000)
			{
				return false;
			}

			return true;
		}
	}
}
