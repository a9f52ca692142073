/*
 * Registers the player model and the factories for user-related server calls.
 */
using Zaltanix.Assets.Zaltanix.Zombies.Calls.Sales;
using Zaltanix.Assets.Zaltanix.Zombies.Calls.User;
using Zaltanix.Zombies.Model.User;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Installers
{
    public class DIUserInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<UserModel>().WithId("localplayer").AsSingle();
            Container.Bind<UserModel>().AsSingle();

            // Requests for the corebase UserModel base type are answered by resolving the game's
            // UserModel, so both contracts reach the game model rather than a separate base
            // instance.
            Container.Bind<zaltanix.corebase.user.UserModel>().WithId("localplayer").To<UserModel>().FromResolve();
            Container.Bind<zaltanix.corebase.user.UserModel>().To<UserModel>().FromResolve();

            // Factories let code create further UserModel and call objects on demand, each with
            // its dependencies injected.
            Container.BindFactory<UserModel, UserModel.Factory>();

            Container.BindFactory<CallClaimFreeBuilder, CallClaimFreeBuilder.Factory>();
            Container.BindFactory<CallUserConvertResourceWithoutLimit, CallUserConvertResourceWithoutLimit.Factory>();
            Container.BindFactory<CallConsumeResource, CallConsumeResource.Factory>();
        }
    }
}
