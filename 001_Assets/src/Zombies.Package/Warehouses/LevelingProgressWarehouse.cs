/*
 * Stores leveling progress models that have nothing to link. ResolveReferences always returns
 * true, so each entry is accepted as registered.
 */
using Zaltanix.Zombies.Model.Levelings;
using Zenject;
using zaltanix.corebase;

namespace Zaltanix.Zombies.Warehouses
{
    public class LevelingProgressWarehouse : DataWarehouse<Zaltanix.Zombies.Model.Levelings.LevelingProgress>
    {
        protected override bool ResolveReferences(Zaltanix.Zombies.Model.Levelings.LevelingProgress model)
        {
            return true;
        }
    }
}
