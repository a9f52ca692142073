/*
 * Room counterpart of the character level check. It scans the rooms in the dynamic model, takes
 * the first whose template id equals templateId, and returns false only when that room's level
 * exceeds maxLevel.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("MainTutorialResume")]
	public class RoomLevelResumeStep : ResumableTutorialStep
	{
		public FsmString templateId;
		public FsmInt maxLevel;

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

			Model.Rooms.RoomModel matchingRoom = null;

			if (controller.gameDynamicModel == null)
			{
				return true;
			}

			if (controller.roomWarehouse == null)
			{
				return true;
			}

			// Only the first match counts. Later rooms with the same template are never compared.
			foreach (string roomKey in controller.gameDynamicModel.Rooms)
			{
				var room = controller.roomWarehouse.Find(roomKey);
				if (room.Template != null && room.Template.id == templateId.Value)
				{
					matchingRoom = room;
					break;
				}
			}

			if (matchingRoom != null && matchingRoom.Level > maxLevel.Value)
			{
				return false;
			}

			return true;
		}
	}
}
