using System;
using System.Linq;
using System.Reflection;
using zaltanix.buildings;
using zaltanix.buildings.test;
using zaltanix.resources;
using zaltanix.ui;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Test.MVC;
using Zaltanix.Tests.Quests;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Zaltanix.Zombies.Tests
{
    public class FrameworkTests
    {
        private static void LoadScene(Action<SceneBuilder, SceneContext> build)
        {
            GameHost.Start();
            Assert.True(GameHost.RunUntilIdle(600));
            SceneManager.RegisterScene(10, "Test", () =>
            {
                SceneBuilder scene = new SceneBuilder();
                SceneContext context = scene.Add<SceneContext>(scene.Root("SceneContext"));
                build(scene, context);
                scene.Finish(context);
            });
            SceneManager.LoadScene(10);
            GameHost.Frames(2);
        }

        private static GameObject Prefab<T>(params Type[] parts) where T : Component
        {
            GameObject prefab = new GameObject(typeof(T).Name, parts);
            prefab.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(prefab);
            prefab.AddComponent<T>();
            return prefab;
        }

        private static T Pooled<T>(SceneBuilder scene, string name, GameObject prefab) where T : GenericPooledController
        {
            GameObject root = scene.Root(name);
            T controller = scene.Add<T>(root);
            controller.Pool = scene.Add<ObjectPool>(scene.Child(root, "Pool"));
            controller.Pool.pooledObject = prefab;
            return controller;
        }

        [Fact]
        public void PooledControllersOfTheMvcSampleReuseTheirViews()
        {
            TestPooledController test = null;
            LoadScene((scene, context) =>
            {
                GameObject animal = Prefab<AnimalView>(typeof(TextMesh));
                animal.GetComponent<AnimalView>().Text = animal.GetComponent<TextMesh>();
                GameObject cat = Prefab<CatView>(typeof(TextMesh));
                cat.GetComponent<CatView>().Text = cat.GetComponent<CatView>().ExtraText = cat.GetComponent<TextMesh>();
                GameObject laser = Prefab<LaserView>(typeof(ParticleSystem));
                laser.GetComponent<LaserView>().Particles = laser.GetComponent<ParticleSystem>();
                LaserController lasers = Pooled<LaserController>(scene, "Lasers", laser);
                AnimalsController animals = Pooled<AnimalsController>(scene, "Animals", animal);
                GenericPooledController cats = Pooled<GenericPooledController>(scene, "Cats", cat);
                GenericPooledController dogs = Pooled<GenericPooledController>(scene, "Dogs", animal);
                PooledByTypeController byType = scene.Add<PooledByTypeController>(scene.Root("ByType"));
                byType.Pools = new[] {new PoolByTypeNode {Type = "Cat", Pool = cats}, new PoolByTypeNode {Type = "Dog", Pool = dogs}};
                test = scene.Add<TestPooledController>(scene.Root("Test"));
                test.Controller = byType;
                test.GenericControllers = new[] {cats, dogs};
                test.ByTypeControllers = new[] {byType};
                test.AnimalAmount = 2;
                test.CatAmount = 2;
                test.DogAmount = 1;
                DIAnimalsInstaller installer = scene.Add<DIAnimalsInstaller>(scene.Root("Installer"));
                installer.AnimalsController = animals;
                installer.LaserController = lasers;
                context.Installers.Add(installer);
            });

            test.DoTest();
            AnimalView[] first = UnityEngine.Object.FindObjectsOfType<AnimalView>();
            test.DoTest();
            AnimalView[] second = UnityEngine.Object.FindObjectsOfType<AnimalView>();

            Assert.Equal(5, first.Length);
            Assert.Equal(first.OrderBy(v => v.GetInstanceID()), second.OrderBy(v => v.GetInstanceID()));
            Assert.Equal(2, second.Count(v => v is CatView && ((CatView) v).ExtraText.text == "Purr"));
            Assert.Equal(5, UnityEngine.Object.FindObjectsOfType<LaserView>().Length);
            Assert.All(second, view => Assert.NotNull(view.Model));
        }

        [Fact]
        public void MenuProviderHandsOutOneInjectedInstanceOfTheNamedMenu()
        {
            GameHost.Start();
            Assert.True(GameHost.RunUntilIdle(600));
            MenuProvider provider = UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<MenuProvider>();

            BanMenu menu = provider.GetMenuNow<BanMenu>("UI_BanMenu");
            BanMenu later = null;
            provider.GetMenu<BanMenu>("UI_BanMenu", loaded => later = loaded);

            Assert.NotNull(menu);
            Assert.Same(menu, later);
            Assert.Equal("UI_BanMenu", menu.name);
            Assert.True(menu.transform.IsChildOf(provider.transform));
            Assert.True(provider.IsMenuLoaded("UI_BanMenu"));
            Assert.Null(provider.GetMenuNow<BanMenu>("UI_NoSuchMenu"));
        }

        [Fact]
        public void ShippedJsonIntegrationTestsPass()
        {
            TestSerializeJson serialize = null;
            TestDeserializeJson deserialize = null;
            TestPopulateJson populate = null;
            LoadScene((scene, context) =>
            {
                serialize = scene.Add<TestSerializeJson>(scene.Root("Serialize"));
                deserialize = scene.Add<TestDeserializeJson>(scene.Root("Deserialize"));
                populate = scene.Add<TestPopulateJson>(scene.Root("Populate"));
            });

            foreach (Action test in new Action[] {serialize.DoTest, deserialize.DoTest, populate.DoTest})
            {
                IntegrationTest.Reset();
                test();
                Assert.True(IntegrationTest.Passed, IntegrationTest.FailReason);
            }
        }

        private const string Older = "older than the first commit's rooms (README)";

        // As Unity Test Tools runs a dynamic test: its component in the scene of the program (the city), injected, until it passes or fails.
        [Theory]
        [InlineData(typeof(Zaltanix.Zombies.Test.TestBuild), Skip = Older)]
        [InlineData(typeof(Zaltanix.Zombies.Test.TestRooms), Skip = Older)]
        [InlineData(typeof(TestInBox))]
        [InlineData(typeof(TestItem))]
        [InlineData(typeof(zaltanix.test.gamedata.TestGameData))]
        public void ShippedIntegrationTestsPass(Type test)
        {
            using (TestGame game = new TestGame())
            {
                IntegrationTest.Reset();
                SceneBuilder scene = new SceneBuilder();
                GameObject root = scene.Add(scene.Root(test.Name), test).gameObject;
                scene.Finish(null, () => game.Scene<DiContainer>().InjectGameObject(root));
                Assert.True(game.RunUntil(() => IntegrationTest.Finished), test.Name + " never ended");
                Assert.True(IntegrationTest.Passed, IntegrationTest.FailReason);
            }
        }

        // As haxe.unit.TestRunner runs a TestCase: each test* method called, its assertions throwing, on the buildings rules with a TAVERN of three levels.
        [Fact]
        public void ShippedHaxeBuildingTestsPass()
        {
            foreach (MethodInfo test in typeof(UnitTests).GetMethods().Where(m => m.Name.StartsWith("test")))
            {
                ResourcesWarehouse resources = new ResourcesWarehouse();
                BuildingsController controller = new BuildingsController {resources = resources};
                controller.AddTemplate(new BuildingStaticModel {id = "TAVERN", max_per_main_building_level = new int[3], build_cost_1 = new int[3], build_cost_2 = new int[3], build_duration = new int[3], resource_produced = new string[3], resource_production = new int[3], resource_storage = new int[3]});
                test.Invoke(new UnitTests {controller = controller, resources = resources}, null);
            }
        }

        // The quests test scene: its installer, its controllers and menu, and the task that registers a group with one quest and shows the menu.
        [Fact]
        public void TheQuestsTestSceneShowsItsGroupAndQuest()
        {
            TaskLoadQuestsExample task = null;
            LoadScene((scene, context) =>
            {
                GameObject view = SceneBuilder.Prefab(typeof(QuestView));
                GameObject progress = new GameObject("progressLabel", typeof(TMPro.TextMeshProUGUI), typeof(UnityEngine.UI.Slider));
                progress.transform.SetParent(view.transform, false);
                SceneBuilder.Set(view.GetComponent<QuestView>(), "_progressLabel", new[] {progress.GetComponent<TMPro.TextMeshProUGUI>()});
                SceneBuilder.Set(view.GetComponent<QuestView>(), "_progressBar", new[] {progress.GetComponent<UnityEngine.UI.Slider>()});
                context.Installers.Add(scene.Add<DIQuestsTestInstaller>(scene.Child(context.gameObject, "Installer")));
                task = scene.Add<TaskLoadQuestsExample>(scene.Root("Task"));
            });

            task.Run();

            QuestsGroupView group = UnityEngine.Object.FindObjectsOfType<QuestsGroupView>().Single();
            QuestView quest = UnityEngine.Object.FindObjectsOfType<QuestView>().Single();
            Assert.Equal("TEST_GROUP_01-001", group.transform.Find("titleLabel").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.True(quest.transform.IsChildOf(group.transform));
            Assert.Equal(new[] {"KILL_ZOMBIES_5-001", " * gold 100\n", "0/5"}, new[] {"titleLabel", "rewardsLabel", "progressLabel"}.Select(label => quest.transform.Find(label).GetComponent<TMPro.TextMeshProUGUI>().text));
        }
    }
}
