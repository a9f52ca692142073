/*
 * Startup task that unlocks the splash screen with the local user id and listens for login errors
 * from injection until it is destroyed. A client-version error opens a native alert whose button
 * sends the user to the store page set in game settings. Any other error is shown on the splash
 * screen with its result and code.
 */
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using zaltanix.game.ui;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;

namespace zaltanix.game
{
	public class TaskRefreshSplashScreen : Task
	{
		public SplashScreen splashScreen;

		[Inject] private IGameStaticModel _gameData;
		[Inject] private IMessageBusGlobalSubscriber _messageBus;
		[Inject] private GameSettings _gameSettings;

		/// <summary>
		/// Subscribing at injection rather than in DoStart catches login errors raised before this
		/// task starts.
		/// </summary>
		[Inject] private void OnInject()
		{
			_messageBus.Subscribe<LoginErrorEvent>(OnLoginError);
		}

		private void OnDestroy()
		{
			_messageBus.UnSubscribe<LoginErrorEvent>(OnLoginError);
		}

		protected override void DoStart()
		{
			splashScreen.Unlock("LOGIN OK\nid user = "+_gameData.LocalUserId);
			Complete();
		}

		public void OnLoginError(IMessageBusEvent busEvent)
		{
			global::Debug.LogError("OnLoginError");
			LoginErrorEvent evt = (LoginErrorEvent) busEvent;
			
			// Check if client version is not actualized
			if(evt.errorCode == ErrorCodes.ClientVersionRequireUpdate)
			{
				ForceUpdate();
			}
			else
			{
				splashScreen.ShowError("LOGIN ERROR\nResult = " + evt.result + "\nError code = " +
				                       evt.errorCode);
			}
		}

		/// <summary>
		/// Virtual so a subclass can replace the forced-update prompt.
		/// </summary>
		protected virtual void ForceUpdate()
		{
			global::Debug.LogError("Se requiere actualizar la version del cliente");
			
			string updateTitle = Language.Get("UI_FORCE_UPDATE_TITLE", "UI");
			string updateDescription = Language.Get("UI_FORCE_UPDATE_DESCRIPTION", "UI");
			string updateButtonLabel = Language.Get("UI_FORCE_UPDATE_BUTTON", "UI");
            	
			NativeAlert.ShowAlert(updateTitle, updateDescription, updateButtonLabel, OnForceUpdateAlertClick); 
		}

		private void OnForceUpdateAlertClick(string text)
		{
			// The alert callback is removed before the store page opens.
			NativeAlert.ClearAlertCallback(OnForceUpdateAlertClick);
			UnityEngine.Application.OpenURL(_gameSettings.URL_GOOGLE_PLAY);
		}
	}
}
