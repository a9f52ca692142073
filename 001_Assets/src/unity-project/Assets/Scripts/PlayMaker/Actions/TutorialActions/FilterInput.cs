/*
 * Restricts tutorial input by configuring the TutorialController's FilteredInputModule. It sets
 * the one object whose clicks trigger callbacks, copies the objects that take clicks without
 * callbacks, and routes handled and unhandled touches to FSM events. The action finishes at once,
 * and the filter stays in place until UnfilterInput clears it.
 */
using _3rdParty.ZenjectSignalsUnity.Scripts;
using HutongGames.PlayMaker;
using UnityEngine;
using zaltanix.input;
using Zaltanix.Zombies.Controllers.Tutorial;
using Zaltanix.Zombies.Controllers.CharacterTransfer;
using Zaltanix.Zombies.Controllers.UI;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Limita el input al establecido en la accion")]
	public class FilterInput : FsmStateAction
	{
        [Tooltip("Nombre del GameObject de la escena que acepta input y provoca que se llame el callback (si es \"\" todos aceptan input)")]
		public FsmString clickableObject;

		[Tooltip("Nombre de los GameObject de la escena que acepta input pero no provocan que se llamen los callbacks")]
		public FsmString[] clickableWithoutCallbackObjects;

		public override void Reset()
		{
			clickableObject = "fdsagdfhgfdhdgasd";
			clickableWithoutCallbackObjects = null;
		}

		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			zaltanix.input.FilteredInputModule inputModule = controller.inputModule;

			inputModule.clickableObject = clickableObject.Value;

			// The FsmString wrappers are unwrapped into a new plain string array, because the
			// module holds string values.
			string[] newArray = new string[clickableWithoutCallbackObjects.Length];

			for (int i = 0; i < clickableWithoutCallbackObjects.Length; i++)
			{
				newArray[i] = clickableWithoutCallbackObjects[i].Value;
			}

			inputModule.clickableWithoutCallbackObjects = newArray;

			// These lambdas raise OnTouchUnhandled and OnTouchHandled on this FSM, so the player's
			// touches can drive state transitions while the filter is active.
			inputModule.onTouchUnhandled = () => { Fsm.Event("OnTouchUnhandled"); };
			inputModule.onTouchHandled = () => { Fsm.Event("OnTouchHandled"); };

			Finish();
		}
	}
}
