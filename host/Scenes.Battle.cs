using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The battle scene (2) and the combat menus.
    public static partial class Scenes
    {
        private static readonly string[] CombatMenus = { };

        private static void BuildBattle()
        {
            SceneBuilder scene = new SceneBuilder();
            scene.Finish(scene.Object<SceneContext>("SceneContext"));
        }
    }
}
