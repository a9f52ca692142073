namespace Zaltanix.Zombies.Host
{
    // The clans, chat, tutorial and the other social menus.
    public static partial class Scenes
    {
        private static readonly string[] SocialMenus = { };

        static partial void ConfigureSocial(SceneBuilder scene)
        {
            ConfigureTutorial(scene);
        }
    }
}
