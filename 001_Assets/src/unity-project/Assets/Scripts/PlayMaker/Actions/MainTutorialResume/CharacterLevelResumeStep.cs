/*
 * Tutorial resume check on a character's level. It finds the first owned character whose template
 * id equals templateId and returns false when that character's level is above maxLevel. A missing
 * owner, controller, model or warehouse, or no matching character, gives true.
 */
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("MainTutorialResume")]
	public class CharacterLevelResumeStep : ResumableTutorialStep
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

			Model.Characters.Character matchingCharacter = null;

			if (controller.gameDynamicModel == null)
			{
				return true;
			}

			if (controller.characterWarehouse == null)
			{
				return true;
			}

			foreach (string characterKey in controller.gameDynamicModel.Characters)
			{
				var character = controller.characterWarehouse.Find(characterKey) as Model.Characters.Character;
				if (character.Template != null && character.Template.id == templateId.Value)
				{
					matchingCharacter = character;
					break;
				}
			}

			// The comparison is strict. With maxLevel 3, level 3 still returns true and level 4
			// returns false.
			if (matchingCharacter != null && matchingCharacter.Level > maxLevel.Value)
			{
				return false;
			}

			return true;
		}
	}
}
