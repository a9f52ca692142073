namespace zaltanix.coreserver.friends
{
    public class SuggestedFriendsModel
    {
    }
}
