namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    public class Message
    {
        public enum MessageType
        {
            Generic,
            SeasonReward,
            EventReward,
            OfferwallReward
        }

        public string id;
        public string type;
        public string from;
        public LocalizedText title = new LocalizedText();
        public MessageBody body = new MessageBody();
        public int expiration;

        public new MessageType GetType()
        {
            switch (type)
            {
                case "REWARDS":
                    return MessageType.SeasonReward;
                case "EVENT_REWARD_MESSAGE":
                    return MessageType.EventReward;
                case "EVENT_REWARD_OFFERWALL":
                    return MessageType.OfferwallReward;
            }
            return MessageType.Generic;
        }
    }
}
