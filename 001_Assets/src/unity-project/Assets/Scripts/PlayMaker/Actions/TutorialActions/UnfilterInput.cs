/*
 * Removes the tutorial input filter set by FilterInput, either as a PlayMaker action or through
 * the static Unfilter helper.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Elimina las limitaciones en el input")]
	public class UnfilterInput : FsmStateAction
	{
		public override void Reset()
		{
		}

		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			zaltanix.input.FilteredInputModule inputModule = controller.inputModule;
			Unfilter(inputModule);
			Finish();
		}

		/// <summary>
		/// Unfilter is static so code without an FSM can clear the module. Nulling both callbacks
		/// stops touches from raising events on the FSM that set the filter.
		/// </summary>
		public static void Unfilter(zaltanix.input.FilteredInputModule inputModule)
		{
			inputModule.clickableObject = null;
			inputModule.clickableWithoutCallbackObjects = null;
			inputModule.onTouchUnhandled = null;
			inputModule.onTouchHandled = null;
		}
	}
}
