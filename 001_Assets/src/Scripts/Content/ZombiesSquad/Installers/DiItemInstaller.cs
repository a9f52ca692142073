/*
 * Registers item types, mapping the shared corebase Item and ItemSystem contracts onto the game's
 * own types.
 */
using zaltanix.corebase;
using Zaltanix.Zombies.Calls.Items;
using Zaltanix.Zombies.Model.Items;
using Zaltanix.Zombies.Systems;
using Zenject;
using ItemSystem = Zaltanix.Zombies.Systems.ItemSystem;

namespace Zaltanix.Zombies.Installers
{
    public class DiItemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // ItemDynamicModel, Item and Inventory have no scope, so each request gets a new
            // object.
            Container.Bind<ItemDynamicModel>();
            
            Container.Bind<zaltanix.corebase.Item>().To<Zaltanix.Zombies.Model.Items.Item>();
            Container.BindAllInterfacesAndSelf<ItemSystem>().To<ItemSystem>().AsSingle();
            // FromResolve makes the corebase ItemSystem contract return the same single game
            // ItemSystem bound above, not a second one.
            Container.Bind<zaltanix.corebase.ItemSystem>().To<ItemSystem>().FromResolve();
            Container.Bind<Inventory>();
            
            Container.BindFactory<Zaltanix.Zombies.Model.Items.Item, Zaltanix.Zombies.Model.Items.Item.Factory>();
            
            Container.BindFactory<CallItemLevelUp, CallItemLevelUp.Factory>();
        }
    }
}
