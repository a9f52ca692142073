/*
 * Shows or hides a DoozyUI element for a forced-update screen, and its update button opens the
 * store URL taken from the injected game settings.
 */
using zaltanix.corebase.user;
using Zaltanix.Zombies.Settings;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.UI.Menus
{
	public class ForceUpdateMenu : MonoBehaviour
	{
		public DoozyUI.UIElement uiElement;

		[Inject(Id = "localplayer")]
		private UserModel _user;

		[Inject]
		private ZombiesGameSettings _gameSettings;

		public void Show(bool instant = false)
		{
			uiElement.Show(instant);
		}

		public void Hide(bool instant = false)
		{
			uiElement.Hide(instant);
		}

		public void OnUpdateButtonClick()
		{
			Application.OpenURL(_gameSettings.URL_GOOGLE_PLAY);
		}
	}
}
