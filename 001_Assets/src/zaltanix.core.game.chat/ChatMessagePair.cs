namespace zaltanix.core.game.chat
{
    public class ChatMessagePair
    {
        public ChatMessagePair(string senderId, IChatMessage message)
        {
            SenderId = senderId;
            Message = message;
        }

        public string SenderId { get; private set; }
        public IChatMessage Message { get; private set; }
    }
}
