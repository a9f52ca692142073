using Zaltanix.Core.Game.Base.Model.Statistics;
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace Zaltanix.Frameworks.Statistics
{
    public class StatisticsSystem
    {
        [Inject] private IWarehouse<StatisticsDynamicModel> _statisticsWarehouse;

        public int GetValue(string context, string statistic)
        {
            StatisticsDynamicModel statistics = _statisticsWarehouse.Find(context);
            int value;
            return statistics != null && statistics.values.TryGetValue(statistic, out value) ? value : 0;
        }
    }
}
