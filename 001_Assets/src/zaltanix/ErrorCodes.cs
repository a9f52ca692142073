namespace zaltanix
{
    public static partial class ErrorCodes
    {
        public const int NetworkError = 4;
        public const int ClientVersionRequireUpdate = 7;
        public const int AnotherDevice = 8;
        public const int SocialNetworkLinkDoesNotExist = 9;
        public const int InvalidResponse = 13;
    }
}
