/*
 * Stores horde event wave models that have nothing to link. ResolveReferences always returns true,
 * so every wave counts as resolved as it is.
 */
using Zaltanix.Zombies.Model.HordeEvent;
using Zenject;
using zaltanix.corebase;

namespace Zaltanix.Zombies.Warehouses
{
    public class HordeEventWaveWarehouse : DataWarehouse<Zaltanix.Zombies.Model.HordeEvent.HordeEventWaveModel>
    {
        protected override bool ResolveReferences(Zaltanix.Zombies.Model.HordeEvent.HordeEventWaveModel model)
        {
            return true;
        }
    }
}
