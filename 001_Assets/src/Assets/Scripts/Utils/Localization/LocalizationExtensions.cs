namespace Zaltanix.Zombies.Utils.Localization
{
    public static class LocalizationExtensions
    {
        public static string Localize(this string key, LocalizationSystem.ECategory category)
        {
            return LocalizationSystem.Localize(key, category);
        }
    }
}
