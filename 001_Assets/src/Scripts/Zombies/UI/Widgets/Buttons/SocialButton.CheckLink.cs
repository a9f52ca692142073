namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
	using zaltanix.coreserver.calls;
	using zaltanix.coreserver.calls.user;
	using Zaltanix.Zombies.Utils.Localization;

	public partial class SocialButton
	{
		private void OnCheckLinkSucceed(CallBase call)
		{
			var callCheckLink = (CallCheckLink)call;
			_linkedUserModel = callCheckLink.linkedUser;

			CloseLoadingPopup();

			if (_linkedUserModel == null || _linkedUserModel.Id == _userModel.Id)
			{
				UpdateVisual();
				return;
			}

			var popup = _menuProvider.GetMenuNow<UI.Menus.ConfirmationPopup>("UI_ConfirmationPopup");
			popup.Initialize();
			popup.SetLocalPosition(UnityEngine.Vector3.zero);
			popup.SetAcceptCallback(RestoreAccount);
			popup.SetCancelCallback(UpdateVisual);
			popup.SetDescription(LocalizationSystem.Localize("UI_RESTORE_LINKED_ACCOUNT", LocalizationSystem.ECategory.UI));
			popup.Show(false);
		}
	}
}
