using System;
using GooglePlayGames;

namespace Zaltanix.Core.Game.Authentication
{
    public class GooglePlayAuthenticationSystem : IAuthenticationSystem
    {
        public string SocialNetworkName
        {
            get { return "GooglePlay"; }
        }

        public void Authenticate(Action<string> onSuccess, Action<string> onError)
        {
            PlayGamesPlatform.Instance.Authenticate((success, error) =>
            {
                if (success)
                {
                    onSuccess?.Invoke(GetUserId());
                }
                else
                {
                    onError?.Invoke(error);
                }
            });
        }

        public bool IsAuthenticated()
        {
            return PlayGamesPlatform.Instance.IsAuthenticated();
        }

        public string GetUserId()
        {
            return PlayGamesPlatform.Instance.GetUserId();
        }

        public void SignOff()
        {
            PlayGamesPlatform.Instance.SignOut();
        }
    }
}
