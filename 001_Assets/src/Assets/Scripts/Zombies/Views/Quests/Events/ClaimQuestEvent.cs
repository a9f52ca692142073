/*
 * Message-bus event that carries the quest being claimed, set once at construction.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Views.Quests.Events
{
    public class ClaimQuestEvent : IMessageBusEvent
    {
        public ClaimQuestEvent(Quest quest)
        {
            this.Quest = quest;
        }

        public Quest Quest { get; private set; }
    }
}
