/*
 * Base for PlayMaker actions that need injected fields. OnEnter injects this action through the
 * owner's PlayMakerActionInjector, then runs the subclass's OnInjectedEnter.
 */
using Zaltanix.Zombies.Utils.Injection;
using HutongGames.PlayMaker;

namespace Zaltanix.Zombies.Actions
{
	public abstract class InjectedAction : FsmStateAction
	{
		public abstract void OnInjectedEnter();
		
		public override void OnEnter()
		{
			// The owner must carry this component, and injection must finish before
			// OnInjectedEnter reads injected members.
			PlayMakerActionInjector injector = Owner.GetComponent<PlayMakerActionInjector>(); 
			injector.Inject(this);
			
			OnInjectedEnter();
		}
	}
}
