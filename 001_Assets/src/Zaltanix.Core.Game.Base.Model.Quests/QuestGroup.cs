using System.Collections.Generic;
using Zenject;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestGroup
    {
        public class Factory : Factory<QuestGroupStaticModel, QuestGroupDynamicModel, QuestGroup>
        {
        }

        public QuestGroup(QuestGroupStaticModel template, QuestGroupDynamicModel data)
        {
            Template = template;
            Data = data;
            Quests = new Dictionary<string, Quest>();
        }

        public QuestGroupStaticModel Template { get; private set; }

        public QuestGroupDynamicModel Data { get; private set; }

        public Dictionary<string, Quest> Quests { get; private set; }

        public string Id
        {
            get { return Data.id; }
        }

        public string ManagerParameter
        {
            get { return Template.manager_parameter; }
        }

        public int RefreshTime
        {
            get { return Data.refresh_time; }
        }
    }
}
