// Stand-in for the video-ad and offerwall network SDK (the ad network is not reachable here): a loaded video is shown and reported watched to the end (then it must be loaded again), the offerwall opens and closes at once with nothing earned; with Fill set to false the network has no ad to give.
using System;

namespace VideoAds
{
    public enum AdResult
    {
        Finished,
        Skipped,
        Failed
    }

    public static class AdNetwork
    {
        private static bool _loaded;

        public static bool Fill = true;

        public static void Load(string placement)
        {
            _loaded = Fill;
        }

        public static bool IsReady(string placement)
        {
            return _loaded;
        }

        public static void Show(string placement, Action<AdResult> onDone)
        {
            if (!_loaded)
            {
                onDone?.Invoke(AdResult.Failed);
                return;
            }
            _loaded = false;
            onDone?.Invoke(AdResult.Finished);
        }

        public static bool ShowOfferwall(string placement, Action onClosed)
        {
            if (!Fill)
            {
                return false;
            }
            onClosed?.Invoke();
            return true;
        }
    }
}
