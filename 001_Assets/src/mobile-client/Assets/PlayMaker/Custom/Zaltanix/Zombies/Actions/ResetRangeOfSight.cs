/*
 * Tutorial action that, on entering its state, goes over the characters in the tutorial's dynamic
 * model and, for each fighter, sets its sight range and resets its targets, then finishes.
 */
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Controllers.Tutorial;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("CustomTutorial")]
	public class ResetRangeOfSight : FsmStateAction
	{
		public override void OnEnter()
		{
			var controller = Owner.GetComponent<TutorialController> ();
			foreach(var objectId in controller.gameDynamicModel.Characters)
			{
				var character = controller.characterWarehouse.Find(objectId) as Character;
				if(character != null && character.Role == CharacterStaticModel.ERole.Fighter)
				{
					var characterView = controller.charactersController.FindView(character);
					// The range comes from the fighter's own model value, so each fighter may get
					// a different range; 0.5f is passed unchanged as the second argument.
					characterView.SightLogic.SetRangeOfSight(characterView.Model.RangeOfSight, 0.5f);
                    characterView.SightLogic.ResetTargets();
				}
			}

			Finish ();
		}
	}
}
