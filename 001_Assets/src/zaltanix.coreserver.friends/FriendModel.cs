namespace zaltanix.coreserver.friends
{
    public class FriendModel
    {
    }
}
