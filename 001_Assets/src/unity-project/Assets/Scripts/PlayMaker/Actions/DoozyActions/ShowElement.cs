/*
 * Shows a named DoozyUI element, optionally instantly, then finishes the action immediately
 * without waiting for it to appear.
 */
using HutongGames.PlayMaker;
using DoozyUI;
using UnityEngine;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("DoozyUI")]
	public class ShowElement : FsmStateAction
	{
		public string elementName;
		public bool instant;

		public override void OnEnter()
		{
			UIManager.ShowUiElement(elementName, instant);
			Finish();
		}
	}
}
