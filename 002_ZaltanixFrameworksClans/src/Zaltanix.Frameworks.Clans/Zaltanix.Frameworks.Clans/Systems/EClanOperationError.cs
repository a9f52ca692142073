namespace Zaltanix.Frameworks.Clans.Systems
{
    public enum EClanOperationError
    {
        OK = 0,
        NO_ERROR = OK,
        InCooldownToLeave,
        ClanNotFound,
        ClanFull,
        NameInUse,
        InvalidName,
        AlreadyInClan,
        NotInClan,
        NotLeader,
        ServerError
    }
}
