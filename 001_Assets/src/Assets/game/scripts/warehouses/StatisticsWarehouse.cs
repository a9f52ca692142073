using Zaltanix.Core.Game.Base.Model.Statistics;
using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    public class StatisticsWarehouse : DataWarehouse<StatisticsDynamicModel>
    {
        protected override bool ResolveReferences(StatisticsDynamicModel model)
        {
            return true;
        }
    }
}
