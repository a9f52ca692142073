namespace zaltanix.core.game.chat
{
    public class ChatMessage : IChatMessage
    {
        public string SenderId { get; set; }
        public string MessageText { get; set; }
        public int Elo { get; set; }
        public int Level { get; set; }
        public string ClanId { get; set; }
        public int TimeStamp { get; set; }
    }
}
