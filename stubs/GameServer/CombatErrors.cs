// Stand-in for the game server's combat, character and item refusals (the Zaltanix game server is not available here); the character codes are the client's CharacterSystem.EError, the item codes its zaltanix.ErrorCodes (ErrorCodes.Items.cs).
namespace GameServer
{
    public static class CombatErrors
    {
        public const int RivalBusy = 401;
        public const int NoAttack = 402;
        public const int PvpLevel = 403;
        public const int ChapterNotFound = 404;
        public const int LevelLocked = 405;
        public const int SquadNotFound = 410;
        public const int SquadTooLarge = 411;
        public const int SquadCharacterNotFound = 412;
        public const int SquadCharacterNotFighter = 413;
        public const int SquadCharacterRepeated = 414;
        public const int RankingNotFound = 420;

        public const int CharacterNoResources = 601;
        public const int CharacterNoFragments = 602;
        public const int CharacterInvalidDefinition = 603;
        public const int CharacterInvalidTemplateId = 611;
        public const int CharacterInvalidInstanceId = 613;
        public const int CharacterInvalidTime = 650;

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
    }
}
