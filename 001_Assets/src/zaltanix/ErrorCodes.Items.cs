namespace zaltanix
{
    public static partial class ErrorCodes
    {
        public const int ItemsNone = 0;
        public const int ItemsInventoryNotFound = 301;
        public const int ItemsInvalidSlot = 302;
        public const int ItemsSlotEmpty = 303;
        public const int ItemsSlotOccupied = 304;
        public const int ItemsNotFound = 305;
        public const int ItemsInvalidQuantity = 306;
        public const int ItemsTemplateNotFound = 307;
        public const int ItemsNotCraftable = 308;
        public const int ItemsMaxLevel = 309;
        public const int ItemsNotEnoughResources = 310;
        public const int ItemsInventoryFull = 311;
    }
}
