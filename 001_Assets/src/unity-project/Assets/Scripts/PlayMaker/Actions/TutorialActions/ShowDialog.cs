/*
 * Shows a character dialog. It fetches the static model for characterTemplateId from the
 * controller's GameStaticModel, localizes dialogKey in the chosen category, and passes both to the
 * DialogMenu before finishing.
 */
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
    [ActionCategory("Tutorial")]
	[Tooltip("Shows character dialog")]
	public class ShowDialog : FsmStateAction
	{
		[Tooltip("Character template id")]
		public FsmString characterTemplateId;
		[Tooltip("Dialog localization tab")]
		public FsmString dialogKey;
		[Tooltip("Dialog localization key")]
		public LocalizationSystem.ECategory dialogTab;

		public override void Reset()
		{
			characterTemplateId = null;
			dialogKey = null;
			// Newly added actions default to the Tutorials category.
			dialogTab = LocalizationSystem.ECategory.Tutorials;
		}

		public override void OnEnter()
		{
			EnableDialog();
			Finish();
		}

		protected void EnableDialog()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			DialogMenu dialogMenu = controller.DialogMenu;
			Game.GameStaticModel gameStaticModel = controller.gameStaticModel;

			// The lookup result is cast to CharacterStaticModel, so a different runtime type
			// throws InvalidCastException.
			Model.Characters.CharacterStaticModel character = (Model.Characters.CharacterStaticModel)gameStaticModel.GetCharacter(characterTemplateId.Value);
			string dialog = LocalizationSystem.Localize(dialogKey.Value, dialogTab);

			dialogMenu.ShowDialog(character, dialog);
		}
	}
}
