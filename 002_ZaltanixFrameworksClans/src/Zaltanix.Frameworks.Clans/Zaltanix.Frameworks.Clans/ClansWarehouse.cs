using zaltanix.corebase;
using Zaltanix.Frameworks.Clans.Model;

namespace Zaltanix.Frameworks.Clans
{
    public class ClansWarehouse : DataWarehouse<IClan>
    {
    }
}
