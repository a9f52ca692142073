using Zaltanix.Frameworks.Clans.Model;
using Zaltanix.Frameworks.Clans.Systems;
using Zenject;

namespace Zaltanix.Frameworks.Clans.Installer
{
    public class DiClanSystemInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<ClansWarehouse>().To<ClansWarehouse>().AsSingle();
            Container.BindFactory<IClan, ClanFactory>().To<Clan>();
            Container.BindFactory<IClanMember, ClanMemberFactory>().To<ClanMember>();
            Container.Bind<ClanSystem>().AsSingle();
        }
    }
}
