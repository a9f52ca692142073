using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class SalesWarehouse : DataWarehouse<ISale>
    {
        [Inject] protected IGameStaticModel gameStaticModel;

        protected override bool ResolveReferences(ISale model)
        {
            model.InApp = gameStaticModel.GetInApp(model.InAppId);
            return model.InApp != null;
        }
    }
}
