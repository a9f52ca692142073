using Zaltanix.Core.Game.Base.Model.Quests;
using zaltanix.corebase;

namespace Zaltanix.Frameworks.Quests.Warehouses
{
    public class QuestsWarehouse : DataWarehouse<Quest>
    {
        protected override bool ResolveReferences(Quest model)
        {
            return true;
        }
    }
}
