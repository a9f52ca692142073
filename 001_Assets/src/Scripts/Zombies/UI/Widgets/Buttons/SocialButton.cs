/*
 * Links the local player to a Google Play Games account, or shows achievements once the player is
 * linked. For an unlinked player, a loading popup appears and authentication starts. On success
 * the account id goes to a check-link server call, and when the server reports that no link
 * exists, an update-link call creates one. Each end of that chain closes the popup and refreshes
 * the connected toggle, and a failed update also signs out. For a linked player, the button
 * authenticates if needed and then opens the achievements UI.
 */
namespace Zaltanix.Zombies.UI.Widgets.Buttons
{
	using zaltanix;
	using zaltanix.corebase;
	using zaltanix.corebase.user;
	using zaltanix.coreserver.calls;
	using zaltanix.coreserver.calls.user;
	using zaltanix.kernel;
	using zaltanix.ui;
	using Zaltanix.Utils;
	using Zaltanix.Zombies.Utils.Localization;
	using GooglePlayGames.BasicApi;
	using Zenject;

    public partial class SocialButton : Widget
	{
		#region Injections

		[Inject] private CallFactory _callFactory;
		[Inject] private Zaltanix.Core.Game.Authentication.IAuthenticationSystem _authenticationWrapper;
		[Inject(Id = "localplayer")] private UserModel _userModel;
		private UserModel _linkedUserModel;
		[Inject] private MenuProvider _menuProvider;
		[Inject] private RestartManager _restartManager;
		[Inject] private IGameStaticModel _gameData;
		#endregion

		#region Editor properties

		[UnityEngine.SerializeField] private ToggleButton _connectedToggle;
		[UnityEngine.SerializeField] private bool _checkOnlySocialAndNotLinking;

		#endregion

		public void OnConnectButton()
		{
			if (!_userModel.IsUserModelLinked)
			{
				var loadingMenu = _menuProvider.GetMenuNow<UI.Menus.LoadingPopup>("UI_LoadingPopup");
				loadingMenu.SetLocalPosition(UnityEngine.Vector3.zero);
				loadingMenu.SetDescription(LocalizationSystem.Localize("UI_WAITING_SERVER", LocalizationSystem.ECategory.UI));
				loadingMenu.Initialize();
				loadingMenu.Show();

				_authenticationWrapper.Authenticate(OnAuthenticateSucceed, OnAuthenticateError);
			}
			else
			{
				if (!_authenticationWrapper.IsAuthenticated())
				{
					// Authentication failures here have no handler, so achievements open only
					// after a successful sign-in.
					_authenticationWrapper.Authenticate((string value) => {
						ShowAchievements();
					}, null);
				}
				else
				{
					ShowAchievements();
				}
			}
		}

		private void ShowAchievements() {
			UnityEngine.Debug.Log("antes de mostrar achievements. User autenticado? " + _authenticationWrapper.IsAuthenticated());
			// When the achievements UI reports back, the current authentication state is stored in
			// player prefs and the toggle is refreshed.
			GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI((UIStatus UIStatus) => {
				if (_authenticationWrapper.IsAuthenticated())
				{
					PlayerPrefsX.SetBool("HasBeenAuthenticated", true);
				}else{
					PlayerPrefsX.SetBool("HasBeenAuthenticated", false);
				}
				UnityEngine.Debug.Log("despues de mostrar achievements. User autenticado? " + _authenticationWrapper.IsAuthenticated());
				UpdateVisual();
			});
		}

		private string GetSolcialNetwork()
		{
			return "GooglePlay";
		}

		private void SendCallUpdateLink(string id)
		{
			// The link request carries the social account id, the local user id, the player's nick
			// and the network name.
			var callUpdateLink = _callFactory.Create<CallUpdateLink>();
			callUpdateLink.id = id;
			callUpdateLink.idUser = _userModel.id_user;
			callUpdateLink.realName = _userModel.nick.Value;
			string socialNetwork = GetSolcialNetwork();
			callUpdateLink.socialNetwork = socialNetwork;

			callUpdateLink.Call(OnUpdateLinkSucceed, OnUpdateLinkError);
		}

		private void OnUpdateLinkSucceed(CallBase call)
		{
			CloseLoadingPopup();

			UnityEngine.Debug.Log("User Linked");

			UpdateVisual();
		}

		private void OnUpdateLinkError(CallBase call)
		{
			CloseLoadingPopup();

			UnityEngine.Debug.Log("User not linked");

			UpdateVisual();
			_authenticationWrapper.SignOff();
		}

		private void UpdateVisual()
		{
			// The toggle shows only the authentication state when _checkOnlySocialAndNotLinking is
			// set, and the user's link state otherwise.
			if(_checkOnlySocialAndNotLinking)
				_connectedToggle.SetActive(_authenticationWrapper.IsAuthenticated());
			else
				_connectedToggle.SetActive(_userModel.IsUserModelLinked);
		}

		private void SendCallCheckLink(string id)
		{
			var callCheckLink = _callFactory.Create<CallCheckLink>();
			callCheckLink.id = id;

			callCheckLink.Call(OnCheckLinkSucceed, OnCheckLinkError);
		}

		private void CloseLoadingPopup()
		{
			// The popup is looked up by the same name that was used when it was shown.
			var loadingMenu = _menuProvider.GetMenuNow<UI.Menus.LoadingPopup>("UI_LoadingPopup");
			loadingMenu.Hide();
		}

		/// <summary>
		/// This switches the local user id to _linkedUserModel's id and restarts the game, so
		/// _linkedUserModel must be assigned first.
		/// </summary>
		private void RestoreAccount()
		{
			_gameData.LocalUserId = _linkedUserModel.Id;

			_restartManager.Restart();
		}

		private void OnCheckLinkError(CallBase call)
		{
			var callCheckLink = (CallCheckLink)call;

			// Only the link-does-not-exist error leads to creating a link, using the id from the
			// authentication system. Any other error just closes the popup.
			if (callCheckLink.errorCode == ErrorCodes.SocialNetworkLinkDoesNotExist)
			{
				SendCallUpdateLink(_authenticationWrapper.GetUserId());
			}
			else
			{
				CloseLoadingPopup();
			}
		}

		private void OnAuthenticateSucceed(string id)
		{
			UnityEngine.Debug.Log("Authentication succeed, proceding to sending the check call");
			SendCallCheckLink(id);
		}

		private void OnAuthenticateError(string error)
		{
			UnityEngine.Debug.Log("Authentication error: " + error);
			CloseLoadingPopup();

			UpdateVisual();
		}

		protected override void InitializeWidget()
		{
			UpdateVisual();
		}

		protected override void CleanWidget()
		{
		}
	}
}
