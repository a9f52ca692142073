/*
 * Registers the horde event feature. Its system and warehouses are single shared instances. It
 * also adds factories for event, level and wave models, and for the start, finish and
 * ranking-refresh server calls. The analytics handler is NonLazy, so it is created when the
 * container is built even if nothing injects it.
 */
using Zaltanix.Zombies.Calls.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent;
using Zaltanix.Zombies.Model.HordeEvent.Events;
using Zaltanix.Zombies.Systems.HordeEvent;
using Zaltanix.Zombies.Warehouses;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiHordeEventInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<HordeEventSystem>().To<HordeEventSystem>().AsSingle();
            
            Container.BindAllInterfacesAndSelf<HordeEventAnalyticsHandler>().To<HordeEventAnalyticsHandler>().AsSingle().NonLazy();
            
            Container.BindAllInterfacesAndSelf<HordeEventWarehouse>().To<HordeEventWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<HordeEventLevelWarehouse>().To<HordeEventLevelWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<HordeEventWaveWarehouse>().To<HordeEventWaveWarehouse>().AsSingle();
            
            // The event model factory takes static and dynamic data, while level and wave models
            // are built from static data alone.
            Container.BindFactory<HordeEventStaticModel, HordeEventDynamicModel, HordeEventModel, HordeEventModel.Factory>();
            Container.BindFactory<HordeEventLevelStaticModel, HordeEventLevelModel, HordeEventLevelModel.Factory>();
            Container.BindFactory<HordeEventWaveStaticModel, HordeEventWaveModel, HordeEventWaveModel.Factory>();
            
            Container.BindFactory<CallHordeEventStartGameplay, CallHordeEventStartGameplay.Factory>();
            Container.BindFactory<CallHordeEventFinishGameplay, CallHordeEventFinishGameplay.Factory>();
            Container.BindFactory<CallHordeEventRefreshRanking, CallHordeEventRefreshRanking.Factory>();
        }
    }
}
