namespace Zaltanix.Frameworks.Clans.Model
{
    public interface IClanMember
    {
        string Id { get; }
        string nick { get; }
        int elo { get; }
        int level { get; }
    }
}
