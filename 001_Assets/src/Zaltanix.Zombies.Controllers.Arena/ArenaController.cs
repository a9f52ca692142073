using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Arenas;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Arena
{
    using Arena = Zaltanix.Zombies.Model.Arena.Arena;

    public class ArenaController : PooledController<Arena, ArenaUIView>
    {
        [Inject] private IWarehouse<Core.Game.Arenas.Arena> _arenasWarehouse;
        [Inject] private IconManager _iconManager;

        public Sprite FindArenaIcon(int elo)
        {
            foreach (Core.Game.Arenas.Arena model in _arenasWarehouse)
            {
                Arena arena = model as Arena;
                if (arena != null && elo >= arena.MinElo && elo < arena.MaxElo)
                {
                    return _iconManager.Get(arena.Pin);
                }
            }
            return null;
        }
    }
}
