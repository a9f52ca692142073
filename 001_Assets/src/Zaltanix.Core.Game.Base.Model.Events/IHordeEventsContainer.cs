using System.Collections.Generic;
using Zaltanix.Zombies.Model.HordeEvent;

namespace Zaltanix.Core.Game.Base.Model.Events
{
    public interface IHordeEventsContainer
    {
        IEnumerable<string> HordeEvents { get; }

        HordeEventDynamicModel GetHordeEvent(string id);
    }
}
