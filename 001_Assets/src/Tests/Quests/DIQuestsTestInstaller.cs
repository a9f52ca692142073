/*
 * Binds what the quest test scene needs: a single message bus, factories that build Quest and
 * QuestGroup from a static and dynamic model pair, the game models, the scene's quest controllers
 * and menu, the quest and quest group warehouses, and QuestsSystem. Views, the menu and the
 * loading task receive these through [Inject].
 */
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Quests.Warehouses;
using Zaltanix.Game;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Messaging;
using Zenject;

namespace Zaltanix.Tests.Quests
{
    public class DIQuestsTestInstaller : MonoInstaller
    {
        [UnityEngine.SerializeField]
        private QuestsGroupController _questsGroupController;

        [UnityEngine.SerializeField]
        private QuestController _questController;

        [UnityEngine.SerializeField]
        private QuestsMenu _questsMenu;

        public override void InstallBindings()
        {
            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            Container.BindFactory<QuestStaticModel, QuestDynamicModel, Quest, Quest.Factory>();
            Container.BindFactory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup, QuestGroup.Factory>();

            Container.Bind<zaltanix.corebase.IGameStaticModel>().To<GameStaticModel>().AsSingle();
            // This binding carries the id "localplayer", so only injections that ask for that id
            // receive it.
            Container.Bind<zaltanix.corebase.IGameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().AsSingle();

            // These come from serialized scene references rather than being created by the
            // container.
            Container.Bind<QuestsGroupController>().FromInstance(_questsGroupController).AsSingle();
            Container.Bind<QuestController>().FromInstance(_questController).AsSingle();
            Container.Bind<QuestsMenu>().FromInstance(_questsMenu).AsSingle();

            Container.Bind<IWarehouse<Quest>>().To<QuestsWarehouse>().AsSingle();
            Container.Bind<IWarehouse<QuestGroup>>().To<QuestsGroupsWarehouse>().AsSingle();
            Container.Bind<QuestsSystem>().AsSingle();

            Container.Bind<GameStaticModel>().AsSingle();
            Container.Bind<GameDynamicModel>().AsSingle();
        }
    }
}
