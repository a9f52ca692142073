namespace Zaltanix.Zombies.Host
{
    // The base-building menus.
    public static partial class Scenes
    {
        private static readonly string[] BaseMenus = { };
    }
}
