using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Particles;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Arenas;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Skills;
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
                SetupCamera(scene);
            });
        }

        // The combat prefabs' own parts and the methods their buttons call, as the prefab files hold them.
        static partial void ConfigureCombat(SceneBuilder scene)
        {
            ConfigureSquad(scene);
            BaseCampView baseCamp = scene.Get<BaseCampController>().ViewPrefab;
            baseCamp.leftSpawnPoints = SpawnPoints(baseCamp.leftDeployArea, 1f);
            baseCamp.rightSpawnPoints = SpawnPoints(baseCamp.rightDeployArea, -1f);
            AddEffects(scene, scene.Get<OneShotFXSystem>().pool);
            ArenaUIView arena = SceneBuilder.Prefab(typeof(ArenaUIView)).GetComponent<ArenaUIView>();
            Clicks.Join(arena.battleButton.OnClick, arena, "OnBattleButtonClicked");
            SkillView skill = SceneBuilder.Prefab(typeof(SkillView)).GetComponent<SkillView>();
            Slider cooldown = (Slider) typeof(CooldownImage).GetField("_cooldownProgress", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(skill.cooldownImage);
            cooldown.image = cooldown.image ?? cooldown.gameObject.AddComponent<Image>();
            GameplayMenu gameplay = Menu<GameplayMenu>("UI_GameplayMenu");
            Child(gameplay, "squadParent");
            Child(gameplay, "skillsParent");
            Child(gameplay, "goalAnimatedElement");
            ConfirmationPopup confirmation = Menu<ConfirmationPopup>("UI_ConfirmationPopup");
            Clicks.Join(confirmation.AcceptButton.onClick, confirmation, "OnAcceptButtonClick");
            PvpBattleResultPopup pvpResult = Menu<PvpBattleResultPopup>("UI_PvpBattleResultPopup");
            Clicks.Join(pvpResult.ContinueButton.onClick, pvpResult, "OnAcceptButtonClick");
        }

        // The camera's limits the battle scene file gives TaskSetupCamera: it faces the base, its zoom is its distance behind it.
        private static void SetupCamera(SceneBuilder scene)
        {
            scene.MainCamera.transform.rotation = Quaternion.identity;
            Zaltanix.Zombies.Tasks.TaskSetupCamera task = scene.Get<Zaltanix.Zombies.Tasks.TaskSetupCamera>();
            SceneBuilder.Set(task, "_minZoom", -10f);
            SceneBuilder.Set(task, "_maxZoom", -40f);
            SceneBuilder.Set(task, "_initialPosition", new Vector3(0f, 10f, -20f));
            ((Transform) typeof(Zaltanix.Zombies.Tasks.TaskSetupCamera).GetField("_topLeftMovementPivot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task)).position = new Vector3(-40f, 30f, 0f);
            ((Transform) typeof(Zaltanix.Zombies.Tasks.TaskSetupCamera).GetField("_bottomRightMovementPivot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(task)).position = new Vector3(40f, -10f, 0f);
            scene.Get<Zaltanix.Zombies.Tasks.TaskStartBattle>().Completed += started => DOTween.Sequence().AppendInterval(3.1f).AppendCallback(() => PrintDeployAreas(scene));
        }

        // Where the player taps to deploy the squad, once the camera has come to the left deploy area.
        private static void PrintDeployAreas(SceneBuilder scene)
        {
            BaseCampView view = scene.Get<BaseCampController>().View;
            InputPlane plane = view.mouseToGrid.GetComponent<InputPlane>();
            Vector2 left = plane.ConvertToScreenPosition(view.leftDeployArea.position), right = plane.ConvertToScreenPosition(view.rightDeployArea.position);
            Debug.Log("Deploy areas: left tap " + Mathf.RoundToInt(left.x) + " " + Mathf.RoundToInt(left.y) + ", right tap " + Mathf.RoundToInt(right.x) + " " + Mathf.RoundToInt(right.y));
        }

        // The squad's places in a deploy area, one per character of the largest squad, in a row towards the base.
        private static Transform[] SpawnPoints(Transform area, float direction)
        {
            return Enumerable.Range(0, 6).Select(i => area.Find("spawnPoint" + i) ?? NewChild(area, "spawnPoint" + i, new Vector3(direction * i, 0f, 0f))).ToArray();
        }

        private static Transform NewChild(Transform parent, string name, Vector3 localPosition)
        {
            Transform child = new GameObject(name).transform;
            child.SetParent(parent, false);
            child.localPosition = localPosition;
            return child;
        }

        // The one-shot effects of combat: a blank particle system that plays once (the victory star travels to the goal icon).
        private static readonly string[] CombatEffects =
        {
            "FX_TouchDeploySquad", "FX_ExplosionStar", "FX_DestroyWarehouseMaterials", "FX_BonusPositive", "FX_BonusNegative", "FX_InvincibilitySkill", "FX_StuntSkill",
            "FX_WeaknessSkill", "FX_AutomaticMachineGunShoot", "FX_AutomaticShoot", "FX_BerettaShoot", "FX_CanonMachineShoot", "FX_GrenadeLauncherShoot", "FX_RevolverShoot",
            "FX_ShotGunShoot", "FX_SniperShoot", "FX_SyringeShoot", "FX_FlyingStar"
        };

        private static void AddEffects(SceneBuilder scene, PoolByType pools)
        {
            pools.pools = pools.pools.Where(node => !CombatEffects.Contains(node.Type)).Concat(CombatEffects.Select(key =>
            {
                GameObject effect = new GameObject(key);
                effect.AddComponent<ParticleSystem>();
                effect.AddComponent(key == "FX_FlyingStar" ? typeof(TravelParticle) : typeof(OneShotFx));
                EngineLoop.MakeAsset(effect);
                ObjectPool pool = scene.Add<ObjectPool>(scene.Child(pools.gameObject, "Pool " + key));
                pool.pooledObject = effect;
                return new PoolByTypeNode {Type = key, Pool = pool};
            })).ToArray();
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
