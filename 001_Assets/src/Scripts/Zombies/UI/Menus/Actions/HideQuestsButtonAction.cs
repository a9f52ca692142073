/*
 * PlayMaker action in the MainMenu category. It asks the injected MenuProvider for the
 * "UI_MainMenu" menu and finishes the action when the provider's callback hands that menu back.
 */
using Zaltanix.Zombies.Actions;
using HutongGames.PlayMaker;
using zaltanix.ui;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus.Actions
{
    [ActionCategory("MainMenu")]
    public class HideQuestsButtonAction : InjectedAction
    {
        [Inject] private MenuProvider _menuProvider;
        
        public override void OnInjectedEnter()
        {
            _menuProvider.GetMenu<MainMenu>("UI_MainMenu", menu =>
            {
                Finish();
            });
        }
    }
}
