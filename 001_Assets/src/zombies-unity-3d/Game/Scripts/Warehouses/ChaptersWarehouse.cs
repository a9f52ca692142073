/*
 * Links each chapter to its progress and to its level models, looked up by the ids in its
 * template.
 */
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Model.PvE;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Zombies.Warehouses
{
    public class ChaptersWarehouse : DataWarehouse<Chapter>
    {
        [Inject] private IWarehouse<Zaltanix.Core.Game.Base.Model.Progress.Progress> _progressWarehouse;
        [Inject] private IWarehouse<Level> _levelsWarehouse;

        protected override bool ResolveReferences(Chapter model)
        {
            // When no progress exists, a level-0 record is created and kept only on the chapter
            // itself.
            model.Progress = _progressWarehouse.Find(model.Id);
            if(model.Progress == null)
            {
                var dynamicModel = new ProgressDynamicModel();
                dynamicModel.id = model.Id;
                dynamicModel.currentLevel = 0;
                model.Progress = new Core.Game.Base.Model.Progress.Progress(dynamicModel);
            }

            // Levels keeps the template's order and length, and an id that is not found leaves
            // null in its slot while resolution still returns true. For example, if the second of
            // two ids is missing, Levels holds the first level followed by null.
            var levels = new Level[model.Template.levels.Length];
            for(int i=0; i<model.Template.levels.Length; i++)
            {
                levels[i] = this._levelsWarehouse.Find(model.Template.levels[i]);
            }

            model.Levels = levels;

            return true;
        }
    }
}
