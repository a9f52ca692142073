using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using Newtonsoft.Json.Linq;
using Zaltanix.Zombies.Gameplay;
using Zaltanix.Zombies.Gameplay.Items.Weapons;
using Zaltanix.Zombies.Installers;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Core.Game.Utils;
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

        private const float LaneDepth = -3f;

        private static void BuildBattle()
        {
            BuildBaseCampScene(BattleTasks, BattleStates, scene =>
            {
                SceneBuilder.Set(scene.Get<Zaltanix.Zombies.Tasks.TaskInitWarehouses>(), "_shouldUseOpponentData", true);
                SceneBuilder.Set(scene.Get<Zaltanix.Zombies.Tasks.TaskBuildCamp>(), "_shouldUseOpponentData", true);
                SetupCamera(scene);
                // The base's grid lies over its sectors (its centre at the middle of the 16x6 sectors), as the pathfinder's nodes and the rooms do; so does the grid the movement system reads.
                MouseToGrid baseGrid = scene.Get<BaseCampController>().ViewPrefab.mouseToGrid;
                baseGrid.transform.localPosition = new Vector3(8f * 4f, 3f * 3f, 0f);
                MouseToGrid grid = (MouseToGrid) Field(scene.Get<DiMovementSystemInstaller>(), "_grid");
                grid.transform.SetPositionAndRotation(baseGrid.transform.position, baseGrid.transform.rotation);
                InputPlane plane = grid.GetComponent<InputPlane>() ?? grid.gameObject.AddComponent<InputPlane>();
                SceneBuilder.Set(plane, "_width", 16 * 4f);
                SceneBuilder.Set(plane, "_height", 6 * 3f);
                SceneBuilder.Set(grid, "_columns", 16);
                SceneBuilder.Set(grid, "_rows", 6);
                // The walking lanes lie in front of the rooms' back walls, nearer the camera than the characters' limit for fighting (CharactersController.ZAxisLimit).
                scene.Get<Zaltanix.Zombies.Controllers.Pathfinder.PathfinderController>().NodeZDepth = LaneDepth;
            });
        }

        // The combat prefabs' own parts and the methods their buttons call, as the prefab files hold them.
        static partial void ConfigureCombat(SceneBuilder scene)
        {
            ConfigureSquad(scene);
            ConfigureFighters(scene);
            ConfigurePvE(scene);
            PrintFight();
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
            SceneBuilder.Set(ProjectContext.Instance.Container.Resolve<IColorLibrary>(), "_colors", new[] {"enemy_damage", "enemmy_damage", "allied_damage", "allied_heal", "blocked_damage"}
                .Zip(new[] {Color.yellow, Color.yellow, Color.red, Color.green, Color.grey}, (key, color) => new ColorLibrary.AssociatedColor {key = key, color = color}).ToList());
            ConfirmationPopup confirmation = Menu<ConfirmationPopup>("UI_ConfirmationPopup");
            Clicks.Join(confirmation.AcceptButton.onClick, confirmation, "OnAcceptButtonClick");
            PvpBattleResultPopup pvpResult = Menu<PvpBattleResultPopup>("UI_PvpBattleResultPopup");
            Clicks.Join(pvpResult.ContinueButton.onClick, pvpResult, "OnAcceptButtonClick");
        }

        // The combat parts of the prefabs: the weapons pool (a prefab per character weapon type: melee strikes, ranged fires a bullet from the bullets pool), the damage numbers,
        // the character's attack tree, its sight trigger, the core colliders sight and bullets find characters, doors and improvements by, the character's locomotion
        // (controller and body on its root, the speed curves and distances), its model's attack clip and its skill's performer (the nurse's with its explosion).
        private static void ConfigureFighters(SceneBuilder scene)
        {
            DiWeaponsInstaller installer = scene.Get<DiWeaponsInstaller>();
            Dictionary<string, bool> types = ScenePools.Data["characters"].Children<JProperty>().Select(p => p.Value).Where(c => (string) c["weapon_type"] != "none")
                .GroupBy(c => (string) c["weapon_type"]).ToDictionary(g => g.Key, g => (string) g.First()["attack_type"] == "RANGED");
            AddPools(scene, (PoolByType) Field(installer, "_weaponsPool"), types.ToDictionary(p => p.Key, p => WeaponPrefab(p.Key, p.Value)));
            GameObject bullet = SceneBuilder.Prefab(typeof(Bullet));
            (bullet.GetComponent<BoxCollider>() ?? bullet.AddComponent<BoxCollider>()).isTrigger = true;
            (bullet.GetComponent<Rigidbody>() ?? bullet.AddComponent<Rigidbody>()).useGravity = false;
            AddPools(scene, (PoolByType) Field(installer, "_bulletsPool"), new Dictionary<string, GameObject> {{"Bullet", bullet}});
            foreach (string pool in new[] {"_damagePool", "_scorePool"})
            {
                ((ObjectPool) Field(scene.Get<DiNumberDisplayerInstaller>(), pool)).pooledObject = SceneBuilder.Prefab(typeof(DamageNumberDisplayer));
            }
            GameObject character = SceneBuilder.Prefab(typeof(CharacterView));
            foreach (BehaviorTree tree in character.GetComponentsInChildren<BehaviorTree>(true))
            {
                tree.ExternalBehavior = Trees.CharacterTree;
            }
            CharacterView view = character.GetComponent<CharacterView>();
            Zaltanix.Zombies.Behaviours.AIEntityController ai = character.GetComponent<Zaltanix.Zombies.Behaviours.AIEntityController>();
            ai.SkillBhvrTree = Trees.SkillTree;
            ai.ProjectilePivots = new List<Transform> {NewChild(character.transform, "pivot", Vector3.zero)};
            (view.CoreCollider.GetComponent<CoreColliderLogic>() ?? view.CoreCollider.gameObject.AddComponent<CoreColliderLogic>()).BaseViewObject = character;
            view.SightLogic.GetComponent<BoxCollider>().isTrigger = true;
            view.SightLogic.GetComponent<BoxCollider>().size = new Vector3(-4f * LaneDepth, 1f, 1f);
            DoorObstacleView door = SceneBuilder.Prefab(typeof(DoorObstacleView)).GetComponent<DoorObstacleView>();
            if (!(door.DoorCollider is BoxCollider))
            {
                GameObject doorCollider = door.DoorCollider.gameObject;
                Object.DestroyImmediate(door.DoorCollider);
                door.DoorCollider = doorCollider.AddComponent<BoxCollider>();
                doorCollider.AddComponent<CoreColliderLogic>().BaseViewObject = door.gameObject;
            }
            door.DoorCollider.gameObject.layer = LayerMask.NameToLayer("DoorObstacle");
            ((BoxCollider) door.DoorCollider).size = new Vector3(0.5f, scene.Get<RoomController>().SectorDimensions.y, -2f * LaneDepth);
            ((BoxCollider) door.DoorCollider).center = new Vector3(0f, 0f, LaneDepth);
            foreach (var node in scene.Get<Zaltanix.Zombies.Controllers.Rooms.Improvements.RoomImprovementsController>().Pools)
            {
                GameObject improvement = node.Pool.Pool.pooledObject;
                BoxCollider core = (BoxCollider) typeof(RoomImprovementView).GetField("_coreCollider", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(improvement.GetComponent<RoomImprovementView>());
                (core.GetComponent<CoreColliderLogic>() ?? core.gameObject.AddComponent<CoreColliderLogic>()).BaseViewObject = improvement;
            }
            AdvancedLocomotion locomotion = character.GetComponent<AdvancedLocomotion>();
            locomotion.character = character.GetComponent<CharacterController>() ?? character.AddComponent<CharacterController>();
            locomotion.body = character.GetComponent<Rigidbody>() ?? character.AddComponent<Rigidbody>();
            locomotion.body.isKinematic = true;
            locomotion.warmupSpeedCurve = locomotion.cooldownSpeedCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
            locomotion.arrivalDistance = 0.1f;
            locomotion.turnSpeed = 10f;
            locomotion.warmupDistance = locomotion.cooldownDistance = 0.5f;
            locomotion.climbThreshold = 0.5f;
            locomotion.climbSpeed = 2f;
            Animator animator = locomotion.animator;
            animator.runtimeAnimatorController.animationClips = new[] {new AnimationClip {name = "Attack", length = 1f}};
            SceneBuilder.Set(animator.GetComponent<AttackTriggerLogic>() ?? animator.gameObject.AddComponent<AttackTriggerLogic>(), "_useLegacyLogic", false);
            if (animator.GetComponent<AttackClip>() == null)
            {
                animator.gameObject.AddComponent<AttackClip>();
            }
            var projectiles = scene.Get<Zaltanix.Zombies.Controllers.Projectiles.ProjectilesController>();
            Zaltanix.Frameworks.MVC.GenericPooledController projectilePool = scene.Add<Zaltanix.Frameworks.MVC.GenericPooledController>(scene.Child(projectiles.gameObject, "Pool Bullet"));
            projectilePool.Pool = scene.Pool(projectilePool.gameObject, typeof(Zaltanix.Zombies.Views.Projectiles.ProjectileView));
            projectiles.Pools = new[] {new Zaltanix.Frameworks.MVC.PoolByTypeNode {Type = "Bullet", Pool = projectilePool}};
            foreach (var node in scene.Get<Zaltanix.Zombies.Controllers.Characters.CharactersController>().Pools)
            {
                System.Type performer = SceneBuilder.FindType(node.Type + "SkillPerformer");
                if (performer != null && node.Pool.Pool.pooledObject == character)
                {
                    node.Pool.Pool.pooledObject = Object.Instantiate(character);
                    EngineLoop.MakeAsset(node.Pool.Pool.pooledObject);
                    Component added = node.Pool.Pool.pooledObject.AddComponent(performer);
                    if (added is Zaltanix.Zombies.Gameplay.Skills.NurseSkillPerformer nurse)
                    {
                        nurse.explosion = Object.Instantiate(SceneBuilder.Prefab(typeof(Zaltanix.Zombies.Gameplay.Explosions.Explosion)), nurse.transform).GetComponent<Zaltanix.Zombies.Gameplay.Explosions.Explosion>();
                    }
                }
            }
        }

        private static object _printedFightBus;

        // What the log shows of a fight: each door that falls (with the rooms discovered so far), each character that dies and each skill performed.
        private static void PrintFight()
        {
            Zaltanix.Kernel.IMessageBusGlobalSubscriber bus = ProjectContext.Instance.Container.Resolve<Zaltanix.Kernel.IMessageBusGlobalSubscriber>();
            if (_printedFightBus == bus)
            {
                return;
            }
            _printedFightBus = bus;
            bus.Subscribe<DoorObstacleView.DoorDieEvent>(e => Debug.Log("Battle: " + ((DoorObstacleView.DoorDieEvent) e).Door.name + " broken; rooms discovered: "
                                                                      + string.Join(", ", ProjectContext.Instance.Container.Resolve<Zaltanix.Zombies.Model.Combat.Battle>().discoveredRooms.Select(room => room.Id))));
            bus.Subscribe<Zaltanix.Zombies.States.Events.BattleStartedEvent>(e =>
            {
                foreach (CharacterView view in Object.FindObjectsOfType<CharacterView>())
                {
                    view.Health.MessageBus.Subscribe<Health.DeathEvent>(death => Debug.Log("Battle: " + view.Model.Id + " of " + view.Model.Faction.Id + " died"));
                    if (view.Model.Skill != null && view.Model.Skill.OnSkillExecution != null)
                    {
                        view.Model.Skill.OnSkillExecution += success => Debug.Log("Battle: " + view.Model.Id + " performed " + view.Model.Skill.Template.id + (success ? ", cooldown " + view.Model.Skill.Template.cooldown + " s" : " (failed)"));
                    }
                }
            });
        }

        private static GameObject WeaponPrefab(string type, bool ranged)
        {
            GameObject weapon = new GameObject(type);
            EngineLoop.MakeAsset(weapon);
            weapon.AddComponent<Weapon>();
            if (ranged)
            {
                RangedAttackPerformer performer = weapon.AddComponent<RangedAttackPerformer>();
                SceneBuilder.Set(performer, "_bulletName", "Bullet");
                SceneBuilder.Set(performer, "_bulletOriginPivots", new[] {NewChild(weapon.transform, "muzzle", Vector3.zero)});
            }
            else
            {
                weapon.AddComponent<MeleeAttackPerformer>();
            }
            return weapon;
        }

        private static void AddPools(SceneBuilder scene, PoolByType pools, Dictionary<string, GameObject> prefabs)
        {
            pools.pools = pools.pools.Where(node => !prefabs.ContainsKey(node.Type)).Concat(prefabs.Select(pair =>
            {
                ObjectPool pool = scene.Add<ObjectPool>(scene.Child(pools.gameObject, "Pool " + pair.Key));
                pool.pooledObject = pair.Value;
                return new PoolByTypeNode {Type = pair.Key, Pool = pool};
            })).ToArray();
        }

        // The character model's attack clip: while the animator's attack is on, its event strikes once per clip (the clip lasts the time per attack the AI sets as AttackSpeed).
        public class AttackClip : MonoBehaviour
        {
            private float _time;

            private void Update()
            {
                Animator animator = GetComponent<Animator>();
                if (!animator.GetBool("AttackToggle"))
                {
                    _time = 0f;
                    return;
                }
                if (_time == 0f)
                {
                    SendMessage("AttackStartAction");
                }
                _time += Time.deltaTime;
                if (_time * animator.GetFloat("AttackSpeed") >= 1f)
                {
                    _time = 0f;
                }
            }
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
            Debug.Log("Deploy areas: left tap " + Mathf.RoundToInt(left.x) + " " + Mathf.RoundToInt(left.y) + ", right tap " + Mathf.RoundToInt(right.x) + " " + Mathf.RoundToInt(right.y)
                      + "; rooms " + string.Join(", ", view.Model.Select(room => room.Id + " tap " + TapOn(room))));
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
