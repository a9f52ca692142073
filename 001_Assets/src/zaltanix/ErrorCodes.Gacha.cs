namespace zaltanix
{
    public static partial class ErrorCodes
    {
        public const int SpinNotFound = 601;
        public const int SpinNotActive = 602;
        public const int SpinInvalidDate = 603;
        public const int SpinNotEnoughResources = 604;
    }
}
