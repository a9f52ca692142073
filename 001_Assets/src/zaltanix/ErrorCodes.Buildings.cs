namespace zaltanix
{
    public static partial class ErrorCodes
    {
        public const int BuildingsNone = 0;
        public const int BuildingsTemplateNotFound = 201;
        public const int BuildingsNotFound = 202;
        public const int BuildingsAlreadyExists = 203;
        public const int BuildingsMaxQuantity = 204;
        public const int BuildingsMainBuildingLevel = 205;
        public const int BuildingsNotEnoughResources = 206;
        public const int BuildingsMaxLevel = 207;
        public const int BuildingsAlreadyBuilding = 208;
        public const int BuildingsNotBuilding = 209;
        public const int BuildingsNotFinished = 210;
        public const int BuildingsInvalidLevel = 211;
        public const int BuildingsNoWorker = 212;
        public const int BuildingsNotEnoughPremium = 213;
        public const int BuildingsNotProducing = 214;
        public const int BuildingsAlreadyBoosted = 215;
    }
}
