using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The horde event scene (3) and the live-ops menus.
    public static partial class Scenes
    {
        private static readonly string[] LiveOpsMenus = { };

        private static void BuildHordeEvent()
        {
            SceneBuilder scene = new SceneBuilder();
            scene.Finish(scene.Object<SceneContext>("SceneContext"));
        }

        static partial void ConfigureLiveOps(SceneBuilder scene)
        {
            ConfigureShop(scene);
        }
    }
}
