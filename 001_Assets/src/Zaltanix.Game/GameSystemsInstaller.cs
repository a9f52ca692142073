using zaltanix.chat;
using zaltanix.corebase;
using zaltanix.gacha;
using zaltanix.inapp;
using zaltanix.kernel;
using zaltanix.ui;
using zaltanix.video;
using Zaltanix.Core.Game.Base.System;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Funnel;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Statistics;
using Zaltanix.Zombies.Settings;
using Zenject;

namespace Zaltanix.Game
{
    public class GameSystemsInstaller : MonoInstaller
    {
        #region Inspector

        public ColorLibrary colorLibrary;
        public UISettings uiSettings;
        public RestartManager restartManager;
        public PhotonChatController photonChatController;

        #endregion

        public override void InstallBindings()
        {
            Container.Bind<IColorLibrary>().FromInstance(colorLibrary);
            Container.Bind<UISettings>().FromInstance(uiSettings);
            Container.Bind<RestartManager>().FromInstance(restartManager);
            Container.Bind<PhotonChatController>().FromInstance(photonChatController);
            Container.Bind<GameSettings>().To<ZombiesGameSettings>().FromResolve();
            Container.BindFactory<ChestModel, ChestFactory>();
            Container.BindFactory<ChatIsConnected, ChatIsConnected.Factory>();
            Container.BindAllInterfacesAndSelf<NativeInAppSystem>().To<NativeInAppSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<InAppSystem>().To<InAppSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<InGameSystem>().To<InGameSystem>().AsSingle();
            Container.BindAllInterfacesAndSelf<FunnelSystem>().To<FunnelSystem>().AsSingle();
            Container.Bind<SeasonSystem>().AsSingle();
            Container.Bind<VideoAdSystem>().AsSingle();
            Container.Bind<GachaSpinSystem>().AsSingle();
            Container.Bind<StatisticsSystem>().AsSingle();
            Container.Bind<CoreInBoxSystem>().AsSingle();
            Container.Bind<QuestsSystem>().AsSingle();
        }
    }
}
