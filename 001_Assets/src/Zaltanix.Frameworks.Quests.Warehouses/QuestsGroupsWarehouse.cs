using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Frameworks.Quests.Warehouses
{
    public class QuestsGroupsWarehouse : DataWarehouse<QuestGroup>
    {
        [Inject] private IWarehouse<Quest> _questsWarehouse;
        [Inject] private Quest.Factory _questFactory;
        [Inject] private IGameStaticModel _gameStaticModel;
        [Inject(Id = "localplayer")] private IGameDynamicModel _gameDynamicModel;

        protected override bool ResolveReferences(QuestGroup model)
        {
            model.Quests.Clear();
            if (model.Data.quests == null)
            {
                return true;
            }

            bool resolved = true;
            foreach (string questId in model.Data.quests)
            {
                Quest quest = _questsWarehouse.Find(questId) ?? CreateQuest(questId);
                if (quest == null)
                {
                    resolved = false;
                    continue;
                }
                model.Quests[questId] = quest;
            }
            return resolved;
        }

        private Quest CreateQuest(string questId)
        {
            QuestDynamicModel data = _gameDynamicModel.GetQuest(questId);
            QuestStaticModel template = data == null ? null : _gameStaticModel.GetQuest(data.template_id);
            if (template == null)
            {
                return null;
            }

            Quest quest = _questFactory.Create(template, data);
            _questsWarehouse.RegisterAndResolve(questId, quest);
            return quest;
        }
    }
}
