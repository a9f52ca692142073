namespace zaltanix.core.game.chat
{
    public interface IChatMessage
    {
        string SenderId { get; set; }
        string MessageText { get; set; }
        int Elo { get; set; }
        int Level { get; set; }
        string ClanId { get; set; }
        int TimeStamp { get; set; }
    }
}
