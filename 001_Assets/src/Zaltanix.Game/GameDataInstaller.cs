using UnityEngine;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.inbox;
using zaltanix.coreserver.calls.quests;
using zaltanix.json;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Server.Calls.IncrementalSales;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zenject;

namespace Zaltanix.Game
{
    public class GameDataInstaller : MonoInstaller, IInitializable
    {
        private const string StaticDataPath = "Data/Static";

        [SerializeField] private UserController _userController;

        public override void InstallBindings()
        {
            Container.Bind<GameStaticModel>().AsSingle();
            Container.Bind<IGameStaticModel>().To<GameStaticModel>().AsSingle();
            Container.Bind<GameDynamicModel>().WithId("localplayer").AsSingle();
            Container.Bind<IGameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();
            Container.Bind<GameDynamicModel>().AsTransient();
            Container.Bind<GameDynamicModel>().WithId("rival").AsTransient();
            Container.Bind<UserModel>().WithId("rival").To<Zaltanix.Zombies.Model.User.UserModel>().AsTransient();
            Container.Bind<Zaltanix.Frameworks.Clans.Model.IClansContainer>().WithId("localplayer").To<GameDynamicModel>().AsSingle();
            Container.Bind<IInitializable>().FromInstance(this);
            Container.Bind<zaltanix.buildings.Building>().AsTransient();
            Container.Bind<zaltanix.corebase.Player>().AsTransient();

            if (_userController == null)
            {
                _userController = gameObject.AddComponent<UserController>();
            }
            Container.Bind<UserController>().FromInstance(_userController);
            Container.Bind<BuildingsController>().AsSingle();
            Container.Bind<BuildingSystem>().AsSingle();
            Container.Bind<BuildingsEventsDispatcher>().AsSingle();
            Container.Bind<zaltanix.resources.ResourcesWarehouse>().AsSingle();

            Container.BindAllInterfacesAndSelf<QuestsWarehouse>().To<QuestsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<QuestsGroupsWarehouse>().To<QuestsGroupsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<SeasonsWarehouse>().To<SeasonsWarehouse>().AsSingle();
            Container.BindAllInterfacesAndSelf<SeasonRewardsWarehouse>().To<SeasonRewardsWarehouse>().AsSingle();

            Container.BindFactory<QuestStaticModel, QuestDynamicModel, Quest, Quest.Factory>();
            Container.BindFactory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup, QuestGroup.Factory>();
            Container.BindFactory<ISeason, SeasonFactory>().To<Season>();
            Container.BindFactory<ISeasonReward, SeasonRewardFactory>().To<SeasonReward>();

            Container.BindFactory<CallQuestsClaim, CallQuestsClaim.Factory>();
            Container.BindFactory<CallQuestsRefresh, CallQuestsRefresh.Factory>();
            Container.BindFactory<CallInBoxClaim, CallInBoxClaim.Factory>();
            Container.BindFactory<CallPurchaseIncrementalSale, CallPurchaseIncrementalSale.Factory>();
        }

        public void Initialize()
        {
            foreach (TextAsset staticData in Resources.LoadAll<TextAsset>(StaticDataPath))
            {
                Container.Resolve<IJsonSystem>().PopulateObject(staticData.text, Container.Resolve<GameStaticModel>());
            }
        }
    }
}
