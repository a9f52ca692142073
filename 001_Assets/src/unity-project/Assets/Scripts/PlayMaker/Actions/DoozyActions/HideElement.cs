/*
 * PlayMaker action that hides a named DoozyUI element, optionally instantly, and finishes at once
 * without waiting for the hide.
 */
using HutongGames.PlayMaker;
using DoozyUI;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("DoozyUI")]
	public class HideElement : FsmStateAction
	{
		public string elementName;
		public bool instant;

		public override void OnEnter()
		{
			UIManager.HideUiElement(elementName, instant, true);
			Finish();
		}
	}
}
