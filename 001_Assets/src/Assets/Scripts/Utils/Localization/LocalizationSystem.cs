/*
 * Maps a key and a category to translated text through Language.Get.
 */
namespace Zaltanix.Zombies.Utils.Localization
{
    public static class LocalizationSystem
    {
        public enum ECategory
        {
            UI,
            Skills,
            Characters,
            Items,
            Store,
            Achievements,
            Tutorials,
            Rooms,
            Improvements,
            Attributes,
            InApps,
            InGames,
            GachaSpins,
            Resources,
            PVE,
            NATIVE,
            Quests,
            Errors, 
            HordeEvents
        }

        /// <summary>
        /// The category's enum member name is used as the category string, so renaming a member
        /// changes which translations it finds.
        /// </summary>
        public static string Localize(string key, ECategory category = ECategory.UI)
        {
            return Language.Get(key, category.ToString());
        }
    }
}
