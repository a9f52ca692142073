using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Model.Statistics
{
    public class StatisticsDynamicModel
    {
        public string id;
        public Dictionary<string, int> values = new Dictionary<string, int>();
    }
}
