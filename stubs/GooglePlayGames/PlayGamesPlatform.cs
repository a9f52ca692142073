// Stand-in for the Google Play Games plugin (Google Play services are not available here): nobody is signed in unless a test puts an account on the device.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;

        private string _signedInId;

        public static PlayGamesPlatform Instance
        {
            get { return _instance ?? (_instance = new PlayGamesPlatform()); }
        }

        public string DeviceAccountId { get; set; }

        public void Authenticate(Action<bool, string> callback)
        {
            _signedInId = DeviceAccountId;
            bool ok = !string.IsNullOrEmpty(_signedInId);
            callback?.Invoke(ok, ok ? string.Empty : "Not signed in to Google Play Games");
        }

        public bool IsAuthenticated()
        {
            return !string.IsNullOrEmpty(_signedInId);
        }

        public string GetUserId()
        {
            return IsAuthenticated() ? _signedInId : "0";
        }

        public void SignOut()
        {
            _signedInId = null;
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            UnityEngine.Debug.Log("[PlayGames] " + (IsAuthenticated() ? _signedInId : "nobody") + " reports achievement " + achievementId + " at " + progress + "%");
            callback?.Invoke(IsAuthenticated() && !string.IsNullOrEmpty(achievementId));
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            callback?.Invoke(IsAuthenticated() ? UIStatus.Valid : UIStatus.NotAuthorized);
        }
    }
}
