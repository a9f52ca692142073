/*
 * Registers GachaSystem as one shared instance, plus three GachaPrizeModel factories that all
 * delegate to GachaPrizeFactory.
 */
using zaltanix.coreserver.calls.gachas;
using Zaltanix.Zombies.Model.Gachas.Prizes;
using Zaltanix.Zombies.Systems.Gacha;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DiGachaPrizesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindAllInterfacesAndSelf<GachaSystem>().To<GachaSystem>().AsSingle();
            // The three factories differ in input: the prizes model, an existing prize to copy, or
            // an existing prize plus an int.
            Container.BindFactory<GachaPrizesModel, GachaPrizeModel, GachaPrizeModel.Factory>().FromFactory<GachaPrizeFactory>();
            Container.BindFactory<GachaPrizeModel, GachaPrizeModel, GachaPrizeModel.CopyFactory>().FromFactory<GachaPrizeFactory>();
            Container.BindFactory<GachaPrizeModel, int, GachaPrizeModel, GachaPrizeModel.OverrideFactory>().FromFactory<GachaPrizeFactory>();
        }
    }
}
