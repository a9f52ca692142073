using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Authentication
{
    public class GameCenterAuthenticationSystem : IAuthenticationSystem
    {
        private bool _signedOff;

        public string SocialNetworkName
        {
            get { return "GameCenter"; }
        }

        public void Authenticate(Action<string> onSuccess, Action<string> onError)
        {
            Social.localUser.Authenticate((success, error) =>
            {
                _signedOff = !success;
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
            return !_signedOff && Social.localUser.authenticated;
        }

        public string GetUserId()
        {
            return Social.localUser.id;
        }

        public void SignOff()
        {
            _signedOff = true;
        }
    }
}
