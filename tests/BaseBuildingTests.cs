using System.Collections.Generic;
using System.Linq;
using zaltanix.corebase.user;
using Zaltanix.Kernel;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Events;
using Newtonsoft.Json.Linq;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using UnityEngine;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class BaseBuildingTests
    {
        private static GameServer.Player Player(TestGame game)
        {
            return GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId);
        }

        private static BaseCamp Camp(TestGame game)
        {
            return game.Scene<BaseCampController>().View.Model;
        }

        // The player taps a room (the main menu shows with its contextual widget, or the room's produced resources are collected).
        private static RoomModel TapRoom(TestGame game, string id)
        {
            RoomModel room = Camp(game).Single(r => r.Id == id);
            string[] tap = Scenes.TapOn(room).Split(' ');
            GameHost.Tap(float.Parse(tap[0]), float.Parse(tap[1]));
            return room;
        }

        private static void OpenBuildMenu(TestGame game)
        {
            TapRoom(game, "headquarters-1");
            Assert.True(GameHost.Click("buildButton"));
        }

        private static JToken ServerBuilding(TestGame game, RoomModel room)
        {
            return Player(game).DynamicData["buildings"][room.Building.Id];
        }

        private static void AssertResource(TestGame game, string id, int amount)
        {
            Assert.Equal(amount, Player(game).GetResource(id));
            Assert.Equal(amount, game.Project<UserController>().GetResourceAmount(id));
        }

        [Fact]
        public void TheBaseLoadsAndShowsThePlayersRooms()
        {
            using (TestGame game = new TestGame())
            {
                BaseCamp camp = game.Scene<BaseCampController>().View.Model;
                foreach (JProperty room in ((JObject) Player(game).DynamicData["rooms"]).Properties())
                {
                    RoomModel placed = camp.GetRoom((int) room.Value["x"], (int) room.Value["y"]);
                    Assert.Equal(room.Name, placed.Id);
                    Assert.True(game.Scene<RoomController>().FindView(placed).gameObject.activeInHierarchy);
                }
                Assert.Equal(StatesController.STATE_MANAGEMENT, game.Scene<StatesController>().CurrentStateId);
                Assert.Contains(game.Log, line => line.StartsWith("Base camp: 16x6 sectors") && line.EndsWith("9 exterior walls; 4 doors; 48 underground tiles"));
                Assert.DoesNotContain(game.Log, line => line.Contains("frames controller"));
            }
        }

        [Fact]
        public void ANewRoomIsBuiltFromTheBuildMenu()
        {
            using (TestGame game = new TestGame())
            {
                List<RoomBuildStartedEvent> started = new List<RoomBuildStartedEvent>();
                game.Project<IMessageBusGlobalSubscriber>().Subscribe<RoomBuildStartedEvent>(e => started.Add((RoomBuildStartedEvent) e));
                OpenBuildMenu(game);
                Assert.True(GameHost.Click("accessButton"));
                Assert.True(GameHost.Click("stairsButton"));
                Assert.Equal(StatesController.STATE_BUILDING, game.Scene<StatesController>().CurrentStateId);
                Assert.True(GameHost.Click("SaveButton"));
                Assert.True(game.RunUntil(() => started.Count == 1));

                RoomModel stairs = Camp(game).Single(room => room.Template.id == "stairs");
                Assert.Same(stairs, started[0].Room);
                Assert.Equal(StatesController.STATE_MANAGEMENT, game.Scene<StatesController>().CurrentStateId);
                JToken serverRoom = Player(game).DynamicData["rooms"][stairs.Id];
                Assert.Equal(stairs.X, (int) serverRoom["x"]);
                Assert.Equal(stairs.Y, (int) serverRoom["y"]);
                Assert.Equal(900, Player(game).GetResource("materials"));
                Assert.Equal(900, game.Project<UserController>().GetResourceAmount("materials"));
            }
        }

        [Fact]
        public void PlacementRulesAndBuildLimitsRefuseABadRoom()
        {
            using (TestGame game = new TestGame())
            {
                BaseCampController controller = game.Scene<BaseCampController>();
                GameStaticModel data = game.Project<GameStaticModel>();
                Assert.False(controller.CanBeBuilt(Camp(game), data.GetRoom("orchard"), 2, 1));
                Assert.Equal(BaseCampController.ELayoutError.CantBuildUnderground, controller.PreviousLayoutCheckError);
                Assert.False(controller.CanBeBuilt(Camp(game), data.GetRoom("junkyard"), 8, 3));
                Assert.Equal(BaseCampController.ELayoutError.PositionAlreadyOccupied, controller.PreviousLayoutCheckError);
                Assert.False(controller.CheckRoomFoundations(Camp(game), data.GetBuilding("junkyard"), 1, 4));
                Assert.Equal(BaseCampController.ELayoutError.NoFundations, controller.PreviousLayoutCheckError);

                Assert.False(game.Scene<RoomSystem>().CanBuild(data.GetRoom("warehouse"), 0));
                OpenBuildMenu(game);
                Assert.True(GameHost.Click("productionButton"));
                GameHost.Click("warehouseButton");
                Assert.Equal(StatesController.STATE_MANAGEMENT, game.Scene<StatesController>().CurrentStateId);
                Assert.Single(Camp(game), room => room.Template.id == "warehouse");
            }
        }
    
        [Fact]
        public void ARoomIsUpgradedWithMaterials()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel headquarters = TapRoom(game, "headquarters-1");
                Assert.True(GameHost.Click("ResourcesOfferButton"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => (int) ServerBuilding(game, headquarters)["bIsBuilding"] == 1));
                Assert.True(headquarters.Building.IsBuilding);
                AssertResource(game, "materials", 200);
                AssertResource(game, "supplies", 600);
                AssertResource(game, "builder", 0);
            }
        }

        [Fact]
        public void UpgradesNeedTheMainBuildingsLevelAndGemsUpgradeAtOnce()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel junkyard = TapRoom(game, "junkyard-1");
                Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget widget = game.Find<Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget>();
                Assert.True(widget.RoomWarningMessage.gameObject.activeSelf);
                Assert.False(widget.ResourcesOfferButton.gameObject.activeSelf);
                Assert.False(game.Scene<RoomSystem>().Build(junkyard.Id, 1));

                RoomModel headquarters = TapRoom(game, "headquarters-1");
                Assert.True(GameHost.Click("PremiumOfferButton"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => (int) ServerBuilding(game, headquarters)["level"] == 1));
                Assert.Equal(1, headquarters.Level);
                AssertResource(game, "gems", 86);
                AssertResource(game, "materials", 1000);
                TapRoom(game, "junkyard-1");
                Assert.True(widget.ResourcesOfferButton.gameObject.activeSelf);
            }
        }
    
        private static RoomModel StartUpgrade(TestGame game, string id)
        {
            RoomModel room = TapRoom(game, id);
            Assert.True(GameHost.Click("ResourcesOfferButton"));
            Assert.True(GameHost.Click("AcceptButton"));
            Assert.True(game.RunUntil(() => (int) ServerBuilding(game, room)["bIsBuilding"] == 1));
            return room;
        }

        [Fact]
        public void AnUpgradeFinishesOnItsTimer()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel headquarters = StartUpgrade(game, "headquarters-1");
                EngineLoop.Step(121f);
                Assert.True(game.RunUntil(() => (int) ServerBuilding(game, headquarters)["level"] == 1));
                Assert.Equal(1, headquarters.Level);
                Assert.False(headquarters.Building.IsBuilding);
                AssertResource(game, "builder", 1);
            }
        }

        [Fact]
        public void ABuildingRoomFinishesOnlyOnTimeOrForGemsWhenItsBuilderIsWanted()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel headquarters = StartUpgrade(game, "headquarters-1");
                Assert.False(game.Scene<RoomSystem>().FinishBuild(headquarters.Id));
                Assert.True(GameHost.Click("buildButton"));
                Assert.True(GameHost.Click("productionButton"));
                Assert.True(GameHost.Click("orchardButton"));
                Assert.True(GameHost.Click("acceptButton"));
                Assert.True(game.RunUntil(() => (int) ServerBuilding(game, headquarters)["level"] == 1));
                Assert.Equal(1, headquarters.Level);
                AssertResource(game, "gems", 98);
                AssertResource(game, "builder", 1);
                Assert.NotEqual(StatesController.STATE_MANAGEMENT, game.Scene<StatesController>().CurrentStateId);
            }
        }
    
        [Fact]
        public void ProducedResourcesAreCollectedByTappingTheRoom()
        {
            using (TestGame game = new TestGame())
            {
                List<RoomResourcesCollectedEvent> collected = new List<RoomResourcesCollectedEvent>();
                game.Project<IMessageBusGlobalSubscriber>().Subscribe<RoomResourcesCollectedEvent>(e => collected.Add((RoomResourcesCollectedEvent) e));
                EngineLoop.Step(600f);
                GameHost.Frames(30);
                TapRoom(game, "junkyard-1");
                Assert.True(game.RunUntil(() => collected.Count == 1));
                AssertResource(game, "materials", 1060);
            }
        }

        [Fact]
        public void ARoomStoresUpToItsStorageAndCollectingStopsAtThePlayersCapacity()
        {
            using (TestGame game = new TestGame())
            {
                RoomSystem rooms = game.Scene<RoomSystem>();
                Assert.Equal(3500, game.Project<zaltanix.buildings.BuildingsController>().CalculateMaxCapacity("materials"));
                int[] amounts = Enumerable.Range(0, 6).Select(i =>
                {
                    EngineLoop.Step(6000f);
                    int amount = rooms.CollectResources("junkyard-1");
                    game.RunUntil(() => Player(game).GetResource("materials") == game.Project<UserController>().GetResourceAmount("materials"));
                    return amount;
                }).ToArray();
                Assert.Equal(new[] {500, 500, 500, 500, 500, 0}, amounts);
                AssertResource(game, "materials", 3500);
            }
        }
    
        [Fact]
        public void EachRoomEventIsSentToTheAnalytics()
        {
            using (TestGame game = new TestGame())
            {
                StartUpgrade(game, "headquarters-1");
                EngineLoop.Step(600f);
                GameHost.Frames(30);
                TapRoom(game, "junkyard-1");
                Assert.True(game.RunUntil(() => game.Log.Contains("[GameAnalytics] resource Source:materials:Collect:junkyard 60")));
                Assert.Contains("[GameAnalytics] design Room:Operations:BUILD_STARTED:headquarters:1 800", game.Log);
                Assert.Contains("[GameAnalytics] resource Sink:supplies:Build:headquarters 400", game.Log);
                Assert.Contains("[GameAnalytics] design Room:Operations:BUILD_FINISHED:headquarters:1 0", game.Log);
                Assert.Contains("[GameAnalytics] design Room:Operations:COLLECTED:junkyard:0 0", game.Log);
            }
        }

        // The headquarters at level 1 and the player's materials and gems as the server keeps them, the game restarted on them; the junkyard's upgrade asked for.
        private static RoomModel UpgradeJunkyardShortOfMaterials(TestGame game, int gems)
        {
            Player(game).DynamicData["buildings"]["MAIN_BUILDING-" + Player(game).IdUser]["level"] = 1;
            Player(game).SetResource("materials", 200);
            Player(game).SetResource("gems", gems);
            game.Restart();
            RoomModel junkyard = TapRoom(game, "junkyard-1");
            Assert.True(GameHost.Click("ResourcesOfferButton"));
            Assert.True(GameHost.Click("AcceptButton"));
            Assert.Contains("UI_BuyResourcesPopup", GameHost.VisibleMenus());
            Assert.True(GameHost.Click("buyButton/button"));
            return junkyard;
        }

        [Fact]
        public void MaterialsShortAreBoughtWithGemsFromTheBuyResourcesPopup()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel junkyard = UpgradeJunkyardShortOfMaterials(game, 100);
                Assert.True(game.RunUntil(() => (int) ServerBuilding(game, junkyard)["bIsBuilding"] == 1));
                AssertResource(game, "gems", 96);
                AssertResource(game, "materials", 0);
            }
        }

        [Fact]
        public void GemsShortAreAskedForAndAConversionTheServerRefusesIsASyncError()
        {
            using (TestGame game = new TestGame())
            {
                UpgradeJunkyardShortOfMaterials(game, 3);
                GameHost.Frames(5);
                Assert.Contains("UI_BuyPremiumPopup", GameHost.VisibleMenus());
                AssertResource(game, "materials", 200);
                AssertResource(game, "gems", 3);

                List<zaltanix.corebase.SyncErrorEvent> errors = new List<zaltanix.corebase.SyncErrorEvent>();
                game.Project<IMessageBusGlobalSubscriber>().Subscribe<zaltanix.corebase.SyncErrorEvent>(e => errors.Add((zaltanix.corebase.SyncErrorEvent) e));
                Player(game).SetResource("gems", 0);
                Assert.True(game.Project<Zaltanix.Zombies.Model.User.UserModel>("localplayer").ConvertResourcesFromPremium("gems", "materials", 100));
                Assert.True(game.RunUntil(() => errors.Count == 1));
                Assert.Equal(200, Player(game).GetResource("materials"));
            }
        }
    }
}
