using UnityEngine;

namespace Zaltanix.Core.Game.Funnel
{
    public class FunnelSystem : IFunnelSystem
    {
        private const string FunnelKey = "funnel";

        public bool HasFunnel
        {
            get { return !string.IsNullOrEmpty(FunnelId); }
        }

        public string FunnelId
        {
            get { return PlayerPrefs.GetString(FunnelKey, string.Empty); }
        }
    }
}
