/*
 * Startup task that tries a social-network sign-in and completes whether sign-in succeeds, fails
 * or is skipped. Server settings that avoid social linking skip it entirely. Otherwise it signs in
 * when a saved flag shows an earlier authentication that is no longer active, or when no attempt
 * has been recorded yet. After a successful sign-in, the login-ok handler makes sure the server
 * links the user to the social account.
 */
using Zaltanix.Core.Game.Authentication;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.user;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;

namespace zaltanix.game
{
	public class TaskAuthenticate : Task
	{
		[Inject] private IAuthenticationSystem _authenticateSystem;
		[Inject] private UserModel _userModel;
		[Inject] private CallFactory _callFactory;
		[Inject] private IMessageBusGlobalSubscriber _messageBus;
		[Inject] protected CoreServerSettings serverSettings;

		protected override void DoStart()
		{
			if (serverSettings.AvoidSocialLinking)
			{
				Complete();
				return;
			}
			
			if (PlayerPrefsX.GetBool("HasBeenAuthenticated", false) && !_authenticateSystem.IsAuthenticated())
			{
				_authenticateSystem.Authenticate(OnAuthenticateSuccess, OnAuthenticateFailed);
			}
			else if (!PlayerPrefsX.GetBool("HasTriedAuthentication", false))
			{
				// The flag is saved before the call, so a failed attempt is not repeated on later
				// runs.
				PlayerPrefsX.SetBool("HasTriedAuthentication", true);
				_authenticateSystem.Authenticate(OnAuthenticateSuccess, OnAuthenticateFailed);
			}
			else
			{
				Complete();
			}
		}
		
		private void OnAuthenticateSuccess(string info)
		{
			// The task completes right away, so linking happens later, when the login event
			// arrives; the handler unsubscribes itself after one event.
			_messageBus.Subscribe<LoginOkEvent>(OnLoginOk);
			Complete();
		}

		private void OnAuthenticateFailed(string info)
		{
			Complete();
		}
		
		private void OnLoginOk(IMessageBusEvent message)
		{
			_messageBus.UnSubscribe<LoginOkEvent>(OnLoginOk);
			
			if (!_userModel.IsUserModelLinked)
			{
				CallCheckLink checkLink = _callFactory.Create<CallCheckLink>();

				if (!_authenticateSystem.IsAuthenticated())
				{
					return;
				}
				
				checkLink.id = _authenticateSystem.GetUserId();
			
				checkLink.Call(
					reply => {},
					reply =>
					{
						// Only a missing-link error leads to creating the link; other errors, and
						// both replies of the update call, are ignored.
						if (reply.errorCode == ErrorCodes.SocialNetworkLinkDoesNotExist)
						{
							CallUpdateLink link = _callFactory.Create<CallUpdateLink>();
							link.idUser = _userModel.id_user;
							link.id = _authenticateSystem.GetUserId();
							link.socialNetwork = _authenticateSystem.SocialNetworkName;
							link.Call(linkReply => { }, linkReply => { });
						}
					});
			}
		}
	}
}
