/*
 * Shows a localized tutorial tip. tipKey is looked up in the tipTab category, the arrow is
 * switched on or off from showArrow, and the text goes to the controller's TutorialTipMenu.
 */
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Utils.Localization;
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

namespace Zaltanix.Zombies.Actions
{
    [ActionCategory("Tutorial")]
	[Tooltip("Shows tutorial tip")]
	public class ShowTip : FsmStateAction
	{
		[Tooltip("Tip localization tab")]
		public FsmString tipKey;
		[Tooltip("Tip localization key")]
		public LocalizationSystem.ECategory tipTab;
		public FsmBool showArrow;

		public override void Reset()
		{
			tipKey = null;
			tipTab = LocalizationSystem.ECategory.Tutorials;
		}

		public override void OnEnter()
		{
			EnableTip();
			Finish();
		}

		protected void EnableTip()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			TutorialTipMenu tutorialTipMenu = controller.TutorialTipMenu;

			string tip = LocalizationSystem.Localize(tipKey.Value, tipTab);

			// Both branches set the arrow explicitly, so a tip never inherits the arrow state left
			// by an earlier one.
			if (showArrow.Value)
			{
				tutorialTipMenu.EnableArrow();
			}
			else
			{
				tutorialTipMenu.DisableArrow();
			}

			tutorialTipMenu.ShowTip(tip);
		}
	}
}
