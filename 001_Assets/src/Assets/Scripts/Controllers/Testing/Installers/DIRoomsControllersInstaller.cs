/*
 * Makes the room, connection, pathfinding and base camp controllers assigned in the Inspector
 * injectable, along with a few named pools. Every controller is bound with
 * BindAllInterfacesAndSelf plus AsSingle, so a request by its concrete type or by any interface it
 * implements returns the same assigned object. Pools are bound by string id instead, because
 * several fields share the PoolByType type and only the id tells them apart. One view type is
 * built by the container rather than taken from a field.
 */
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Pathfinder;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Connections;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.Navigation;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Views.Rooms;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIRoomsControllersInstaller : MonoInstaller
    {
        /// <summary>
        /// Each controller field must reference the object that should be shared, because the
        /// bindings below hand out exactly these objects.
        /// </summary>
        public BaseCampController baseCampController;
        public RoomController roomController;
        public SectorController sectorController;
        public ConnectionController connectionController;
        public OpenConnectionController openConnectionController;
        public WallConnectionController wallConnectionController;
        public DoorConnectionController doorConnectionController;
        public StairsConnectionController stairsConnectionController;
        public PathfinderController pathfindingController;
        public RoomInfoOverlayController roomInfoOverlayController;
        public RoomBuildingInfoController roomBuildingInfoController;

        /// <summary>
        /// Header attributes only group fields in the Inspector and have no effect on the bindings.
        /// </summary>
        [Header("Exterior Walls")]
        public PoolByType exteriorWallHorizontalPool;
        public PoolByType exteriorWallVerticalPool;
        
        [Header("RoomModel Frames")]
        public RoomFramesController roomFramesController;
        
        [Header("RoomModel Editor")]
        public RoomEditorController roomEditorController;
        public PoolByType greenOverlayPool;
        public PoolByType redOverlayPool;
        public PoolByType whiteOverlayPool;
        public ObjectPool panelOverlaysPool;
        /// <summary>
        /// Bound below under the id RoomBuildingAssetPool, which keeps the field name's capital
        /// first letter.
        /// </summary>
        public PoolByType RoomBuildingAssetPool;
        
        [Header("RoomModel Gadget Sector")]
        public RoomImprovementsSectorController RoomImprovementsSectorController;

        public RoomButtonController roomButtonController;
        
        [Header("RoomModel Builder")]
        public RoomBuilderController roomBuilderController;
        
        [Header("Underground Floor Manager")]
        public UndergroundFloorController undergroundFloorController;

        [Header("Doors controller")]
        public DoorObstaclesController DoorObstaclesController;

        public override void InstallBindings() {
            // No instance or scope is given, so each injection of SupermarketView constructs a new
            // object through the container.
            Container.Bind<SupermarketView>().ToSelf();

            // Binding all interfaces also registers the controller for Zenject's lifecycle hooks:
            // if it implements IInitializable, ITickable or IDisposable, the context calls those
            // on this instance.
            Container.BindAllInterfacesAndSelf<BaseCampController>()
                .To<BaseCampController>()
                .FromInstance(baseCampController).AsSingle();

            Container.BindAllInterfacesAndSelf<RoomController>()
                .To<RoomController>()
                .FromInstance(roomController).AsSingle();
            // When several of these controllers implement the same interface, that interface ends
            // up with several bindings: a List of it receives all of them, while a single field of
            // that type has more than one match.
            Container.BindAllInterfacesAndSelf<SectorController>()
                .To<SectorController>()
                .FromInstance(sectorController).AsSingle();
            Container.BindAllInterfacesAndSelf<ConnectionController>()
                .To<ConnectionController>()
                .FromInstance(connectionController).AsSingle();
            Container.BindAllInterfacesAndSelf<OpenConnectionController>()
                .To<OpenConnectionController>()
                .FromInstance(openConnectionController).AsSingle();
            Container.BindAllInterfacesAndSelf<WallConnectionController>()
                .To<WallConnectionController>()
                .FromInstance(wallConnectionController).AsSingle();
            Container.BindAllInterfacesAndSelf<DoorConnectionController>()
                .To<DoorConnectionController>()
                .FromInstance(doorConnectionController).AsSingle();
            Container.BindAllInterfacesAndSelf<StairsConnectionController>()
                .To<StairsConnectionController>()
                .FromInstance(stairsConnectionController).AsSingle();
            Container.BindAllInterfacesAndSelf<PathfinderController>()
                .To<PathfinderController>()
                .FromInstance(pathfindingController).AsSingle();
            Container.BindAllInterfacesAndSelf<RoomInfoOverlayController>()
                .To<RoomInfoOverlayController>()
                .FromInstance(roomInfoOverlayController).AsSingle();
            Container.BindAllInterfacesAndSelf<RoomBuildingInfoController>()
                .To<RoomBuildingInfoController>()
                .FromInstance(roomBuildingInfoController).AsSingle();
            Container.BindAllInterfacesAndSelf<RoomEditorController>()
                .To<RoomEditorController>()
                .FromInstance(roomEditorController).AsSingle();
            // Pools get an id and no scope, so the injecting side must name the id in its Inject
            // attribute. These ids are case-sensitive field names in camel case, unlike the
            // snake_case ids used for the effect pools.
            Container.BindAllInterfacesAndSelf<PoolByType>()
                .WithId("RoomBuildingAssetPool")
                .To<PoolByType>().FromInstance(RoomBuildingAssetPool);
            // Inside the generic argument the name means the type, while in FromInstance it means
            // the field of the same name.
            Container.BindAllInterfacesAndSelf<RoomImprovementsSectorController>()
                .To<RoomImprovementsSectorController>()
                .FromInstance(RoomImprovementsSectorController).AsSingle();
            Container.BindAllInterfacesAndSelf<RoomFramesController>()
                .To<RoomFramesController>()
                .FromInstance(roomFramesController).AsSingle();
            Container.BindAllInterfacesAndSelf<RoomButtonController>()
                .To<RoomButtonController>().FromInstance(roomButtonController).AsSingle();
            Container.BindAllInterfacesAndSelf<RoomBuilderController>()
                .To<RoomBuilderController>()
                .FromInstance(roomBuilderController).AsSingle();
            // The horizontal and vertical wall pools share the PoolByType contract, so only these
            // two ids separate them; swapping the ids would swap the pool each consumer gets.
            Container.BindAllInterfacesAndSelf<PoolByType>()
                .WithId("exteriorWallHorizontalPool").To<PoolByType>().FromInstance(exteriorWallHorizontalPool);
            Container.BindAllInterfacesAndSelf<PoolByType>()
                .WithId("exteriorWallVerticalPool").To<PoolByType>().FromInstance(exteriorWallVerticalPool);
            Container.BindAllInterfacesAndSelf<UndergroundFloorController>()
                .To<UndergroundFloorController>()
                .FromInstance(undergroundFloorController).AsSingle();
            // As above, FromInstance receives the field named DoorObstaclesController, not the
            // type.
            Container.BindAllInterfacesAndSelf<DoorObstaclesController>()
                .To<DoorObstaclesController>()
                .FromInstance(DoorObstaclesController).AsSingle();
        }
    }
}
