using System;
using VideoAds;

namespace zaltanix.video
{
    public class VideoAdSystem
    {
        public void PreloadVideo(string placement)
        {
            AdNetwork.Load(placement);
        }

        public bool IsVideoAvailable()
        {
            return AdNetwork.IsReady(null);
        }

        public void ShowVideo(string placement, Action<bool> onFinished)
        {
            AdNetwork.Show(placement, result =>
            {
                AdNetwork.Load(placement);
                onFinished?.Invoke(result == AdResult.Finished);
            });
        }

        public bool ShowOfferwall(string placement, Action onClosed)
        {
            return AdNetwork.ShowOfferwall(placement, onClosed);
        }
    }
}
