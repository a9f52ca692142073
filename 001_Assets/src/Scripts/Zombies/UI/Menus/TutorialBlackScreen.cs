/*
 * Leaves every menu hook empty, so showing and hiding this screen relies entirely on the base Menu
 * behaviour.
 */
namespace Zaltanix.Zombies.UI.Menus
{
	public class TutorialBlackScreen : Menu
	{
		protected override void InitializeMenu() {}

		protected override void CleanMenu() {}

		protected override void ShowMenu() {}

		protected override void HideMenu() {}
	}
}
