using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus.HordeEvent;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The horde event scene (3) and the live-ops menus.
    public static partial class Scenes
    {
        private static readonly string[] LiveOpsMenus = {"UI_HordeEventGameplayMenu:HordeEventGameplayMenu"};

        public static readonly string[] HordeEventTasks =
        {
            "TaskSetupFactions", "TaskInitializeControllers", "TaskSetupStates", "TaskSetupHordeEventPathfinding", "TaskInitializeUIController",
            "TaskShowHordeEventBasecamp", "TaskShowHordeEventSquad", "TaskSetupCamera", "TaskCenterCamera", "TaskShowInitialMenus"
        };

        // The horde event's arena as its scene file sets it: the invisible rooms the squad holds, where it stands, where the zombies come in.
        private static void BuildHordeEvent()
        {
            BuildBaseCampScene(HordeEventTasks, new string[0], scene =>
            {
                SceneBuilder.Set(scene.Get<Zaltanix.Zombies.Tasks.TaskShowInitialMenus>(), "menuNames", new[] {"UI_HordeEventGameplayMenu"});
                Zaltanix.Zombies.Tasks.TaskShowHordeEventBasecamp basecamp = scene.Get<Zaltanix.Zombies.Tasks.TaskShowHordeEventBasecamp>();
                SceneBuilder.Set(basecamp, "_centerPoint", new Vector2(6f, 3f));
                SceneBuilder.Set(basecamp, "_dimensions", new Vector2(8f, 1f));
                // The arena lies over the base's sectors as the pathfinder's nodes do (sector x centred at x * 4, row y's floor at y * 3): the base's grid and the one
                // the movement system and the pathfinding task read lie over the 16x6 sectors; the squad stands mid-row 3, the zombies come in at either end.
                Zaltanix.Zombies.Controllers.BaseCamps.BaseCampController baseCamp = scene.Get<Zaltanix.Zombies.Controllers.BaseCamps.BaseCampController>();
                baseCamp.ViewParent = Point(scene, baseCamp.gameObject, "Arena", new Vector3(8f * 4f - 2f, 3f * 3f, 0f));
                foreach (Zaltanix.Zombies.Utils.Input.MouseToGrid grid in scene.GetAll<Zaltanix.Zombies.Utils.Input.MouseToGrid>())
                {
                    SceneBuilder.Set(grid, "_columns", 16);
                    SceneBuilder.Set(grid, "_rows", 6);
                    grid.transform.SetPositionAndRotation(baseCamp.ViewParent.position, baseCamp.ViewPrefab.mouseToGrid.transform.rotation);
                }
                Zaltanix.Zombies.Gameplay.HordeEvent.HordeEventEnvironment environment = scene.Get<Zaltanix.Zombies.Gameplay.HordeEvent.HordeEventEnvironment>();
                SceneBuilder.Set(environment, "_squadSpawnPoints", Enumerable.Range(0, 5).Select(i => Point(scene, environment.gameObject, "SquadSpawn" + i, new Vector3(24f + i, 9f, 0f))).ToArray());
                Zaltanix.Zombies.Controllers.Events.HordeEventEnemySpawner spawner = scene.Get<Zaltanix.Zombies.Controllers.Events.HordeEventEnemySpawner>();
                SceneBuilder.Set(spawner, "_leftSpawnPoint", Point(scene, spawner.gameObject, "LeftSpawn", new Vector3(8f, 9f, 0f)));
                SceneBuilder.Set(spawner, "_rightSpawnPoint", Point(scene, spawner.gameObject, "RightSpawn", new Vector3(44f, 9f, 0f)));
                Zaltanix.Zombies.Installers.DiNumberDisplayerInstaller numbers = scene.Get<Zaltanix.Zombies.Installers.DiNumberDisplayerInstaller>();
                SceneBuilder.Set(numbers, "_damagePool", scene.Pool(numbers.gameObject, SceneBuilder.FindType("DamageNumberDisplayer")));
                SceneBuilder.Set(numbers, "_scorePool", scene.Pool(numbers.gameObject, SceneBuilder.FindType("ScoreNumberDisplayer")));
                foreach (Slider slider in SceneBuilder.Prefab(SceneBuilder.FindType("SkillView")).GetComponentsInChildren<Slider>(true).Where(slider => slider.GetComponent<Graphic>() == null))
                {
                    slider.gameObject.AddComponent<Image>();
                }
            });
        }

        private static Transform Point(SceneBuilder scene, GameObject parent, string name, Vector3 position)
        {
            Transform point = scene.Child(parent, name).transform;
            point.position = position;
            return point;
        }

        // The horde event menus' states and own parts, as their prefabs hold them.
        static partial void ConfigureLiveOps(SceneBuilder scene)
        {
            ConfigureShop(scene);
            StackedMenu("UI_HordeEventMainMenu", UIController.EState.HordeEvent);
            StackedMenu("UI_HordeEventRankingMenu", UIController.EState.HordeEventRanking);
            StackedMenu("UI_HordeEventRewardMenu", UIController.EState.HordeEventReward);
            StackedMenu("UI_HordeEventEndMenu", UIController.EState.HordeEventEndMenu);
            foreach (string menu in new[] {"UI_HordeEventMainMenu", "UI_HordeEventRankingMenu", "UI_HordeEventRewardMenu", "UI_HordeEventEndMenu", "UI_HordeEventGameplayMenu"})
            {
                OwnParts(Menu(menu).GetComponent<Zaltanix.Zombies.UI.Menus.Menu>());
            }
            JoinButton<HordeEventEndMenu>("UI_HordeEventEndMenu", "continueButton", "OnAcceptButtonClicked");
            JoinButton<Zaltanix.Zombies.UI.Menus.Seasons.HordeEventClaimRewardsMenu>("UI_HordeEventClaimRewardsMenu", "claimButton", "OnClaimRewardButtonClicked");
            JoinButton<Zaltanix.Zombies.UI.Menus.Seasons.HordeEventClaimRewardsMenu>("UI_HordeEventClaimRewardsMenu", "rewardsButton", "OnRewardsButtonClick");
            JoinButton<Zaltanix.Zombies.UI.Menus.Seasons.ClaimSeasonRewardsPopup>("UI_ClaimSeasonRewardsPopup", "claimButton", "OnClaimRewardButtonClicked");
            SeasonTiers(Menu("UI_ClaimSeasonRewardsPopup").GetComponent<Zaltanix.Zombies.UI.Menus.Seasons.ClaimSeasonRewardsPopup>());
            foreach (Zaltanix.Zombies.UI.Widgets.Buttons.WelcomeSaleButton sale in Menu("UI_MainMenu").GetComponentsInChildren<Zaltanix.Zombies.UI.Widgets.Buttons.WelcomeSaleButton>(true))
            {
                GameObject container = ((Transform) Field(sale, "_container")).gameObject;
                if (container.GetComponent<Zaltanix.Zombies.UI.Animations.OutPositionAnimated>() == null)
                {
                    container.AddComponent<Zaltanix.Zombies.UI.Animations.InPositionAnimated>();
                    container.AddComponent<Zaltanix.Zombies.UI.Animations.OutPositionAnimated>();
                }
            }
            Zaltanix.Zombies.Installers.DIUIControllerInstaller installer = scene.Get<Zaltanix.Zombies.Installers.DIUIControllerInstaller>();
            installer.tireRewardPool = scene.Pool(installer.gameObject, typeof(HordeEventTierRewardWidget));
            foreach (HordeEventTierRewardWidget tier in new[] {installer.tireRewardPool.pooledObject.GetComponent<HordeEventTierRewardWidget>(), Menu("UI_HordeEventClaimRewardsMenu").GetComponentInChildren<HordeEventTierRewardWidget>(true)})
            {
                ((Zaltanix.Core.Game.Utils.Pools.ObjectPool) Field(tier, "_rewardItemPool")).pooledObject = SceneBuilder.Prefab(typeof(HordeEventRewardItemWidget));
            }
            Zaltanix.Zombies.Controllers.Ranking.RankingViewController ranking = scene.Get<Zaltanix.Zombies.Controllers.Ranking.RankingViewController>();
            if ((ranking.Pools ?? new Zaltanix.Frameworks.MVC.PoolByTypeNode[0]).All(node => node.Type != "event"))
            {
                Zaltanix.Frameworks.MVC.GenericPooledController pool = scene.Add<Zaltanix.Zombies.Controllers.Ranking.SeasonRankingController>(scene.Child(ranking.gameObject, "Pool event"));
                pool.Pool = scene.Pool(pool.gameObject, typeof(Zaltanix.Zombies.Views.Ranking.PlayerRankingView));
                ranking.Pools = (ranking.Pools ?? new Zaltanix.Frameworks.MVC.PoolByTypeNode[0]).Concat(new[] {new Zaltanix.Frameworks.MVC.PoolByTypeNode {Type = "event", Pool = pool}}).ToArray();
            }
            foreach (string service in new[] {"ZombiesEvent", "InBox", "Gacha"})
            {
                UnityEngine.Networking.InProcessHosts.Register(GameHost.ServerUrl + service, (command, form) => EchoLiveOpsCall("/" + service + "/" + command.TrimStart('/'), form));
            }
            ZombiePrefab(scene);
            Zaltanix.Kernel.IMessageBusGlobalSubscriber bus = ProjectContext.Instance.Container.Resolve<Zaltanix.Kernel.IMessageBusGlobalSubscriber>();
            if (_printedHordeBus != bus)
            {
                _printedHordeBus = bus;
                bus.Subscribe<Zaltanix.Zombies.Model.HordeEvent.Events.HordeEventLevelFinishedEvent>(PrintHordeLevel);
                bus.Subscribe<Zaltanix.Zombies.Controllers.Events.HordeEventLevelStartedEvent>(e => PrintSquad(view => view.Health.MessageBus.Subscribe<Zaltanix.Zombies.Utils.Behaviours.Health.DeathEvent>(death => Debug.Log("Horde event: " + view.Model.Id + " died"))));
                bus.Subscribe<Zaltanix.Zombies.Controllers.Events.HordeEventWaveFinishedEvent>(e => PrintSquad(view => Debug.Log("Horde event: " + view.Model.Id + " " + Mathf.FloorToInt(view.Model.HealthPoints) + "/" + view.Model.HealthPointsCapacity + " hp")));
            }
        }

        private static object _printedHordeBus;

        private static void PrintSquad(System.Action<Zaltanix.Zombies.Views.Characters.CharacterView> print)
        {
            Zaltanix.Zombies.Controllers.Events.HordeEventController controller = Object.FindObjectOfType<Zaltanix.Zombies.Controllers.Events.HordeEventController>();
            foreach (Zaltanix.Zombies.Model.Characters.Character character in controller.Squad.Characters.Where(c => c != null))
            {
                print(Object.FindObjectsOfType<Zaltanix.Zombies.Views.Characters.CharacterView>().First(v => v.Model == character));
            }
        }

        // The zombies' prefab: unarmed (weapon "none"), their model's attack event strikes from its hand (the legacy attack: a bullet from the hand pivot to the target).
        private static void ZombiePrefab(SceneBuilder scene)
        {
            string[] types = ScenePools.Data["characters"].Children<Newtonsoft.Json.Linq.JProperty>().Where(p => (string) p.Value["role"] == "Zombie").Select(p => (string) p.Value["type"]).ToArray();
            foreach (var node in scene.Get<Zaltanix.Zombies.Controllers.Characters.CharactersController>().Pools.Where(node => types.Contains(node.Type)))
            {
                if (node.Pool.Pool.pooledObject.GetComponentInChildren<ZombieWeaponPivotsHelper>(true) == null)
                {
                    node.Pool.Pool.pooledObject = Object.Instantiate(node.Pool.Pool.pooledObject);
                    EngineLoop.MakeAsset(node.Pool.Pool.pooledObject);
                    AttackTriggerLogic model = node.Pool.Pool.pooledObject.GetComponentInChildren<AttackTriggerLogic>(true);
                    SceneBuilder.Set(model, "_useLegacyLogic", true);
                    model.gameObject.AddComponent<ZombieWeaponPivotsHelper>().HandPivotsList = new System.Collections.Generic.List<GameObject> {NewChild(model.transform, "hand", Vector3.up).gameObject};
                }
            }
            SceneBuilder.Prefab(typeof(Zaltanix.Zombies.Views.Projectiles.ProjectileView)).GetComponent<Zaltanix.Zombies.Views.Projectiles.ProjectileView>().Speed = 20f;
        }

        // The season claim popup's look per reward tier (rank 0 to 3): its colour, box image and the box the gacha opens.
        private static void SeasonTiers(Zaltanix.Zombies.UI.Menus.Seasons.ClaimSeasonRewardsPopup popup)
        {
            System.Type type = typeof(Zaltanix.Zombies.UI.Menus.Seasons.ClaimSeasonRewardsPopup).GetNestedType("RewardTierSetup", System.Reflection.BindingFlags.NonPublic);
            string[] boxes = {"pvp_box", "basic_box", "basic_box", "premium_box"};
            System.Array setups = System.Array.CreateInstance(type, boxes.Length);
            for (int i = 0; i < boxes.Length; i++)
            {
                object setup = System.Activator.CreateInstance(type, true);
                type.GetField("color").SetValue(setup, Color.Lerp(Color.white, Color.yellow, i / 3f));
                type.GetField("boxImage").SetValue(setup, boxes[i]);
                type.GetField("boxModel").SetValue(setup, boxes[i]);
                setups.SetValue(setup, i);
            }
            SceneBuilder.Set(popup, "_setups", setups);
        }

        // The server's answers to the horde event, inbox and gacha calls, printed as they go by.
        private static string EchoLiveOpsCall(string command, System.Collections.Generic.IDictionary<string, string> form)
        {
            string reply = GameHost.Server.Handle(command, form);
            Debug.Log("Server " + command + " " + string.Join(" ", form.Where(p => p.Key != "session").Select(p => p.Key + "=" + p.Value)) + " -> " + (reply.Length > 300 ? reply.Substring(0, 300) + "..." : reply));
            return reply;
        }

        // A level's score as the server took it (the client's event model and the server stand-in's player).
        private static void PrintHordeLevel(Zaltanix.Messaging.IMessageBusEvent message)
        {
            Zaltanix.Zombies.Model.HordeEvent.HordeEventModel model = ((Zaltanix.Zombies.Model.HordeEvent.Events.HordeEventLevelFinishedEvent) message).Model;
            Newtonsoft.Json.Linq.JToken server = GameHost.Server.FindPlayer(ProjectContext.Instance.Container.Resolve<Zaltanix.Game.GameStaticModel>().LocalUserId)?.DynamicData["hordeEvents"]?[model.Id];
            Debug.Log("Horde event " + model.Id + " level submitted: score " + model.Score + ", next level " + (model.CurrentLevel + 1) + "; server: " + server?.ToString(Newtonsoft.Json.Formatting.None));
        }
    }
}
