/*
 * Tutorial resume check. It returns false once the player's headquarters has a fighter in slot 0,
 * and true when that fighter is missing or any lookup along the way is null.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("MainTutorialResume")]
	public class AssignLeaderResumeStep : ResumableTutorialStep
	{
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

			if (controller.roomWarehouse == null)
			{
				return true;
			}

			// Rooms are keyed as "headquarters-" followed by the user id.
			Model.Rooms.RoomModel headQuarters = controller.roomWarehouse.Find($"headquarters-{controller.userModel.Id}");
			if (headQuarters == null)
			{
				return true;
			}

			Model.Characters.Character fighter = headQuarters.GetFighter(0);
			if (fighter != null)
			{
				return false;
			}

			return true;
		}
	}
}
