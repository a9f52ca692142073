// Stand-in for the game server's building and room refusals (the Zaltanix game server is not available here); the client's zaltanix.ErrorCodes (ErrorCodes.Buildings.cs) compares the same values.
namespace GameServer
{
    public static class BuildingErrors
    {
        public const int TemplateNotFound = 201;
        public const int NotFound = 202;
        public const int AlreadyExists = 203;
        public const int MaxQuantity = 204;
        public const int MainBuildingLevel = 205;
        public const int NotEnoughResources = 206;
        public const int MaxLevel = 207;
        public const int AlreadyBuilding = 208;
        public const int NotBuilding = 209;
        public const int NotFinished = 210;
        public const int InvalidLevel = 211;
        public const int NoWorker = 212;
        public const int NotEnoughPremium = 213;
        public const int NotProducing = 214;
    }
}
