using System;

namespace Zaltanix.Core.Game.Authentication
{
    public interface IAuthenticationSystem
    {
        string SocialNetworkName { get; }

        void Authenticate(Action<string> onSuccess, Action<string> onError);

        bool IsAuthenticated();

        string GetUserId();

        void SignOff();
    }
}
