using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class SaleFactory : Factory<ISale>
    {
    }
}
