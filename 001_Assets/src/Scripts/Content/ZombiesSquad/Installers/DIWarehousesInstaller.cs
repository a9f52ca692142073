/*
 * Registers the warehouses the game uses, each as one container-wide instance that is also
 * reachable through all of its interfaces. InstallBindings runs two groups: the core warehouses
 * first, then the game-specific ones, with the arena warehouse added from inside the game group.
 * Nothing is created here. The container builds each warehouse the first time something needs it,
 * so the order of these lines does not set construction order.
 */
using Zaltanix.Zombies.Warehouses;
using Zenject;
using zaltanix.corebase;
using Zaltanix.Game.Warehouses;
using zaltanix.buildings;

namespace Zaltanix.Zombies.Installers
{
    public class DIWarehousesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            BindCoreWarehouses();
            BindGameWarehouses();
        }

        /// <summary>
        /// Core warehouses bound to all their interfaces; a second binding of any of those
        /// interfaces elsewhere would leave Zenject with two candidates when resolving it singly.
        /// </summary>
        private void BindCoreWarehouses()
        {
            Container.BindAllInterfacesAndSelf<BuildingWarehouse>().To<BuildingWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<CharactersWarehouse>().To<CharactersWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<ItemWarehouse>().To<ItemWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<InventoryWarehouse>().To<InventoryWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<PlayerWarehouse>().To<PlayerWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<ProgressWarehouse>().To<ProgressWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<StatisticsWarehouse>().To<StatisticsWarehouse>().AsSingle();
        }
        
        /// <summary>
        /// Game warehouses for camp, rooms, squad, enemies, levels, chapters, resources and related
        /// data, ending with the arena binding so it joins this group.
        /// </summary>
        private void BindGameWarehouses()
        {
            Container.BindAllInterfacesAndSelf<BaseCampWarehouse>().To<BaseCampWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<LevelingProgressWarehouse>().To<LevelingProgressWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<RoomsWarehouse>().To<RoomsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<SkillsWarehouse>().To<SkillsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<RoomImprovementsWarehouse>().To<RoomImprovementsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<SquadWarehouse>().To<SquadWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<EnemyWarehouse>().To<EnemyWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<LevelsWarehouse>().To<LevelsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<ChaptersWarehouse>().To<ChaptersWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<ResourcesWarehouse>().To<ResourcesWarehouse>().AsSingle();
            
            BindArenasWarehouses();
        }

        /// <summary>
        /// ArenasWarehouse is bound the same way as the others: a single instance, reachable
        /// through every interface it implements.
        /// </summary>
        private void BindArenasWarehouses()
        {
            Container.BindAllInterfacesAndSelf<ArenasWarehouse>().To<ArenasWarehouse>().AsSingle();
        }
    }
}
