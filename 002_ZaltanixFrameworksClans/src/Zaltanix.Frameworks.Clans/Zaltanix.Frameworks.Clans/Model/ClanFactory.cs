using Zenject;

namespace Zaltanix.Frameworks.Clans.Model
{
    public class ClanFactory : Factory<IClan>
    {
    }
}
