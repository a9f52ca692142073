using zaltanix.corebase;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonsWarehouse : DataWarehouse<ISeason>
    {
        protected override bool ResolveReferences(ISeason model)
        {
            return true;
        }
    }
}
