// Stand-in for the game server's error codes (the Zaltanix game server is not available here); the client's zaltanix.ErrorCodes compares the same values.
namespace GameServer
{
    public static class ServerErrors
    {
        public const int None = 0;
        public const int UnknownCommand = 1;
        public const int InvalidParameters = 2;
        public const int InvalidSession = 3;
        public const int UserNotFound = 5;
        public const int UserBanned = 6;
        public const int ClientVersionRequireUpdate = 7;
        public const int AnotherDevice = 8;
        public const int SocialNetworkLinkDoesNotExist = 9;
        public const int SocialNetworkLinkAlreadyExists = 10;
        public const int InvalidNick = 11;
        public const int NotEnoughResources = 12;
        public const int InvalidDevice = 14;
    }
}
