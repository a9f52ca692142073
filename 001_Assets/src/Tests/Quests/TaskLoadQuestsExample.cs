/*
 * Task that loads one hand-built quest group and shows it. DoStart creates the static and dynamic
 * models in code, registers the group and its quests in the injected warehouses, resolves the
 * group's references, initializes both quest controllers, and finally opens the quests menu. The
 * order matters because the menu shows groups from the warehouse, and each group view shows its
 * quests through the quest controller.
 */
using Zaltanix.Frameworks.MVC;
using Zenject;
using zaltanix.taskmanager;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Model.Quests;

namespace Zaltanix.Tests.Quests
{
    public class TaskLoadQuestsExample : Task
    {
        #region Dependency injected elements

        [Inject]
        private QuestController _questController;

        [Inject]
        private QuestsGroupController _questsGroupController;

        [Inject]
        protected QuestsSystem questsSystem;

        [Inject]
        protected QuestsMenu questsMenu;

        [Inject]
        protected IWarehouse<Quest> questsWarehouse;

        [Inject]
        protected IWarehouse<QuestGroup> questsGroupWarehouse;
        #endregion

        #region Task overriden methods
        protected override void DoStart()
        {
            // One static template shared by every quest made in the loop below; its goal arrays
            // line up by index, here a single goal with a value of 5.
            QuestStaticModel staticModel = new QuestStaticModel()
            {
                id = "KILL_ZOMBIES_5",
                reward_resource = new string[] { "gold" },
                reward_amount = new int[] { 100 },

                goal_check = new string[] { "CHECK_STAT" },
                goal_context = new string[] { "GLOBAL" },
                goal_parameter = new string[] { "KILLED_ZOMBIES" },
                goal_value = new int[] { 5 },

                resolved_at_server = false
            };

            QuestGroupStaticModel groupStaticModel = new QuestGroupStaticModel()
            {
                id = "TEST_GROUP_01",
                start_date = 0, // epoch
                end_date = int.MaxValue, // never
                active_on_register = true,
                active_quests = 1,
                manager = "unknown",

                quests = new string[] { "KILL_ZOMBIES_5" }
            };

            // Instance ids for the group and its quests; quests[i] here pairs with the template id
            // at the same index in the group's static quests.
            QuestGroupDynamicModel groupDynamicModel = new QuestGroupDynamicModel()
            {
                id = "TEST_GROUP_01-001",
                template_id = "TEST_GROUP",
                start_date = 0,

                quests = new string[] { "KILL_ZOMBIES_5-001" }
            };
            QuestGroup group = new QuestGroup(groupStaticModel, groupDynamicModel);
            questsGroupWarehouse.Register(group.Id, group);

            // The loop is bounded by the dynamic array, so the static group's quests array must be
            // at least as long.
            for (int i = 0; i < groupDynamicModel.quests.Length; ++i)
            {
                QuestDynamicModel questDynamicModel = new QuestDynamicModel()
                {
                    id = groupDynamicModel.quests[i],
                    template_id = groupStaticModel.quests[i],
                    start_time = 0,
                    goal_start_amount = new int[] { 0 }
                };
                Quest quest = new Quest(staticModel, questDynamicModel);
                questsWarehouse.Register(quest.Id, quest);
            }
            // Called once every quest is registered in its warehouse.
            questsGroupWarehouse.ResolveAllReferences();

            // Both controllers are initialized before the menu requests any views from them.
            _questController.Initialize();
            _questsGroupController.Initialize();

            questsMenu.Show();
        }

        #endregion Task overriden methods
    }
}
