using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The battle scene (2) and the combat menus.
    public static partial class Scenes
    {
        private static readonly string[] CombatMenus = { };

        static partial void ConfigureCombat(SceneBuilder scene)
        {
            ConfigureSquad(scene);
        }

        private static void BuildBattle()
        {
            SceneBuilder scene = new SceneBuilder();
            scene.Finish(scene.Object<SceneContext>("SceneContext"));
        }
    }
}
