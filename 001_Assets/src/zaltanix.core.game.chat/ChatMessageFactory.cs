using Zenject;

namespace zaltanix.core.game.chat
{
    public class ChatMessageFactory : Factory<IChatMessage>
    {
    }
}
