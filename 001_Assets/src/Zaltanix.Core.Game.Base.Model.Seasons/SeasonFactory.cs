using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public class SeasonFactory : Factory<ISeason>
    {
    }
}
