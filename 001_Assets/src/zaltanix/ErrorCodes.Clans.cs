namespace zaltanix
{
    public static partial class ErrorCodes
    {
        public const int ClanNotFound = 701;
        public const int ClanFull = 702;
        public const int ClanNameInUse = 703;
        public const int ClanInvalidName = 704;
        public const int ClanAlreadyMember = 705;
        public const int ClanNotMember = 706;
        public const int ClanNotLeader = 707;
        public const int ClanInCooldownToLeave = 708;
    }
}
