/*
 * Links each horde event level to its wave models by looking up every wave id from the level
 * template in the injected wave warehouse.
 */
using Zaltanix.Zombies.Model.HordeEvent;
using Zenject;
using zaltanix.corebase;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Zombies.Warehouses
{
    public class HordeEventLevelWarehouse : DataWarehouse<Zaltanix.Zombies.Model.HordeEvent.HordeEventLevelModel>
    {
        [Inject] private IWarehouse<Zaltanix.Zombies.Model.HordeEvent.HordeEventWaveModel> _wavesWarehouse;

        /// <summary>
        /// Every id is tried even after a miss, and any missing wave makes the result false. Waves
        /// already in the list are not added again, so resolving twice leaves the list unchanged.
        /// </summary>
        protected override bool ResolveReferences(Zaltanix.Zombies.Model.HordeEvent.HordeEventLevelModel model)
        {
            bool result = true;

            foreach(var waveId in model.Template.waves)
            {
                var wavePtr = _wavesWarehouse.Find(waveId);

                if(wavePtr == null)
                {
                    result = false;
                }
                else if(!model.Waves.Contains(wavePtr))
                {
                    model.Waves.Add(wavePtr);
                }
            }

            return result;
        }
    }
}
