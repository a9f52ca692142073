using System.Collections.Generic;
using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.coreserver.calls.quests
{
    public class CallQuestsClaim : CallBase
    {
        public class Factory : CallCreator<CallQuestsClaim>
        {
        }

        public class QuestGachaReward
        {
            public List<GachaPrizesModel> gacha = new List<GachaPrizesModel>();
        }

        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamicData;
        [Inject] public CoreServerSettings serverSettings;

        public QuestGachaReward questGachaReward;

        [JsonIgnore]
        public string QuestGroup
        {
            set { AddParameter("questGroup", value); }
        }

        [JsonIgnore]
        public string QuestId
        {
            set { AddParameter("questId", value); }
        }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Quests/Claim";
        }
    }
}
