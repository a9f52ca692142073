// Stand-in for Unity's Social API on Game Center (Apple's Game Center is not available here): nobody is signed in unless a test puts an account on the device.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        string id { get; }

        void Authenticate(Action<bool, string> callback);
    }

    public class GameCenterLocalUser : ILocalUser
    {
        private string _id;

        public string DeviceAccountId { get; set; }

        public bool authenticated
        {
            get { return !string.IsNullOrEmpty(_id); }
        }

        public string id
        {
            get { return authenticated ? _id : "0"; }
        }

        public void Authenticate(Action<bool, string> callback)
        {
            _id = DeviceAccountId;
            callback?.Invoke(authenticated, authenticated ? string.Empty : "Not signed in to Game Center");
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly GameCenterLocalUser _localUser = new GameCenterLocalUser();

        public static ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(_localUser.authenticated && !string.IsNullOrEmpty(achievementID));
        }
    }
}
