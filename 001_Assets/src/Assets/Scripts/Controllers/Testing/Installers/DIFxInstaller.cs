/*
 * Publishes the scene's effect pools and the one-shot effect system to the Zenject container, so
 * other objects receive them by injection instead of holding scene references. Five pools are
 * bound as PoolByType and two as ObjectPool, each under a string id. An id only has to be unique
 * within its contract type, and a consumer must ask for the same type with the exact id.
 */
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils.Data;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIFxInstaller : MonoInstaller
    {
        public PoolByType materialsInRoomPool;
        public ObjectPool suppliesInRoomPool;
        public PoolByType roomSelectorPool;
        public ObjectPool resourcesCollectionTapPool;
        public PoolByType battlePool;
        public PoolByType worldUiPool;
        public PoolByType uiPool;
        public OneShotFXSystem fxSystem;

        public override void InstallBindings() {
            // The id string is the lookup key: an injection asking for PoolByType with a different
            // or misspelled id will not receive this pool.
            Container.Bind<PoolByType>().WithId("materials_in_room_fx").FromInstance(materialsInRoomPool);
            Container.Bind<ObjectPool>().WithId("supplies_in_room_fx").FromInstance(suppliesInRoomPool);
            Container.Bind<PoolByType>().WithId("room_selector_fx").FromInstance(roomSelectorPool);
            Container.Bind<ObjectPool>().WithId("resources_collection_tap_fx").FromInstance(resourcesCollectionTapPool);
            Container.Bind<PoolByType>().WithId("battle_fx").FromInstance(battlePool);
            Container.Bind<PoolByType>().WithId("world_ui_fx").FromInstance(worldUiPool);
            Container.Bind<PoolByType>().WithId("ui_fx").FromInstance(uiPool);
            // Bound without an id and only under its concrete type, so it is injected as
            // OneShotFXSystem and not through any interface.
            Container.Bind<OneShotFXSystem>().FromInstance(fxSystem);
        }
    }
}
