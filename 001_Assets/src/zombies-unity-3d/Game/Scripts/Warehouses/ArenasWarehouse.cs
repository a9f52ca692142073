/*
 * Links each arena to its saved progress, and creates progress for any arena that has none, on top
 * of the shared arenas warehouse.
 */
using Zaltanix.Zombies.Model.Arena;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zenject;
using Zaltanix.Game;
using Zaltanix.Zombies.Model.Grids;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Core.Game.Arenas;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Core.Game.Factions;
using Zaltanix.Core.Game.Base.Model.Characters;

namespace Zaltanix.Zombies.Warehouses
{
    public class ArenasWarehouse : Zaltanix.Assets.Game.Scripts.Warehouses.ArenasWarehouse
    {
        [Inject] private IWarehouse<Progress> _progressWarehouse;
        [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;

        protected override bool ResolveReferences(Zaltanix.Core.Game.Arenas.Arena model)
        {
            // A new progress record starts at level 0 and is added to the local player's dynamic
            // model under the arena id. It is also registered in the progress warehouse, so later
            // lookups for that id find it instead of creating another one. Resolution always
            // succeeds.
            model.Progress = _progressWarehouse.Find(model.Id);
            if(model.Progress == null)
            {
                var dynamicModel = new ProgressDynamicModel();
                dynamicModel.id = model.Id;
                dynamicModel.currentLevel = 0;
                _gameDynamicModel.progress.Add(dynamicModel.id, dynamicModel);
                model.Progress = new Core.Game.Base.Model.Progress.Progress(dynamicModel);
                _progressWarehouse.Register(model.Progress.Id, model.Progress);
            }
            
            return true;
        }

        /// <summary>
        /// Takes the core arena type and casts it with as; an arena that is not the Zombies type
        /// reaches the base as null.
        /// </summary>
        public void Register(string id, Core.Game.Arenas.Arena model)
        {
            base.Register(id, model as Zaltanix.Zombies.Model.Arena.Arena);
        }

        public void RegisterAndResolve(string id, Core.Game.Arenas.Arena model)
        {
            base.RegisterAndResolve(id, model as Zaltanix.Zombies.Model.Arena.Arena);
        }
    }
}
