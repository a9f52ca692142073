using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.Views.Arenas;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The battle scene (2) and the combat menus.
    public static partial class Scenes
    {
        private static readonly string[] CombatMenus = { };

        public static readonly string[] BattleTasks =
        {
            "TaskSetupFactions", "TaskAttackEnemy", "Zaltanix.Zombies.Tasks.TaskInitWarehouses", "TaskInitializeControllers", "TaskInitializeUIController",
            "TaskSetupStates", "TaskSetupPathfinding", "TaskBuildCamp", "TaskCheckTutorialProgress", "TaskSetupCamera", "TaskCenterCamera",
            "TaskOptimizeBaseCamp", "TaskStartBattle"
        };

        private static readonly string[] BattleStates = {"Deploy", "Battle"};

        private static void BuildBattle()
        {
            BuildBaseCampScene(BattleTasks, BattleStates, scene =>
            {
                SceneBuilder.Set(scene.Get<Zaltanix.Zombies.Tasks.TaskInitWarehouses>(), "_shouldUseOpponentData", true);
                SceneBuilder.Set(scene.Get<Zaltanix.Zombies.Tasks.TaskBuildCamp>(), "_shouldUseOpponentData", true);
            });
        }

        // The combat prefabs' own parts and the methods their buttons call, as the prefab files hold them.
        static partial void ConfigureCombat(SceneBuilder scene)
        {
            ConfigureSquad(scene);
            ArenaUIView arena = SceneBuilder.Prefab(typeof(ArenaUIView)).GetComponent<ArenaUIView>();
            Clicks.Join(arena.battleButton.OnClick, arena, "OnBattleButtonClicked");
            GameplayMenu gameplay = Menu<GameplayMenu>("UI_GameplayMenu");
            Child(gameplay, "squadParent");
            Child(gameplay, "skillsParent");
            Child(gameplay, "goalAnimatedElement");
            ConfirmationPopup confirmation = Menu<ConfirmationPopup>("UI_ConfirmationPopup");
            Clicks.Join(confirmation.AcceptButton.onClick, confirmation, "OnAcceptButtonClick");
            PvpBattleResultPopup pvpResult = Menu<PvpBattleResultPopup>("UI_PvpBattleResultPopup");
            Clicks.Join(pvpResult.ContinueButton.onClick, pvpResult, "OnAcceptButtonClick");
        }

        private static T Menu<T>(string name) where T : Component
        {
            return Resources.Load<GameObject>(name).GetComponent<T>();
        }

        // A field the prefab fills with a child of its own (the builder's first candidate was the prefab's root or a blank asset).
        private static GameObject Child(Component owner, string name)
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Object value = (Object) field.GetValue(owner);
            GameObject current = value as GameObject ?? (value as Component)?.gameObject;
            if (current != null && current.transform.parent == owner.transform)
            {
                return current;
            }
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            field.SetValue(owner, field.FieldType == typeof(GameObject) ? child : (object) (child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType)));
            return child;
        }
    }
}
