/*
 * PlayMaker state action base that hands subclasses the base camp menu once their state is
 * entered.
 */
using HutongGames.PlayMaker;
using Zaltanix.Zombies.Utils.Injection;
using zaltanix.ui;

namespace Zaltanix.Zombies.UI.Menus.Actions
{
    public abstract class BaseCampMenuAction : FsmStateAction
    {
        [Zenject.Inject] protected MenuProvider _menuProvider;

        protected BaseCampMenu _menu;

		public override void OnEnter()
		{
			// Must run first, because _menuProvider stays unset until it is injected.
			InjectionSystem.Zenject.Inject(this);

			_menu = _menuProvider.GetMenuNow<BaseCampMenu>("UI_BaseCampMenu");
		}
    }
}
