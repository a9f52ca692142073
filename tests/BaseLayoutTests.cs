using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using zaltanix.corebase.user;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Events;
using UnityEngine;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    // Staffing rooms, their improvements, rearranging them and moving rooms.
    public class BaseLayoutTests
    {
        private static void Click(string name)
        {
            Assert.True(GameHost.Click(name), "click " + name);
            GameHost.Frames(5);
        }

        // Taps the room on the screen (a producing room collects at the first tap) and opens its menu from the contextual widget.
        private static RoomModel OpenRoomMenu(TestGame game, string templateId)
        {
            RoomModel room = game.Scene<BaseCampController>().View.Model.First(r => r.Template.id == templateId);
            string[] tap = Scenes.TapOn(room).Split(' ');
            for (int i = 0; i < 2 && Object.FindObjectOfType<Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget>()?.RoomModel != room; i++)
            {
                GameHost.Tap(float.Parse(tap[0]), float.Parse(tap[1]));
                GameHost.Frames(5);
            }
            Click("modifyButton");
            Assert.Contains("UI_RoomMenu", GameHost.VisibleMenus());
            Assert.Equal(room, Object.FindObjectOfType<Zaltanix.Zombies.UI.Menus.RoomMenu>().roomToShow);
            return room;
        }

        private static JObject ServerRoom(TestGame game, string id)
        {
            return (JObject) GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId).DynamicData["rooms"][id];
        }

        // The room's menu, its first slot, the character clicked in the assign widget; both closed.
        private static RoomModel Staff(TestGame game, string templateId, string character)
        {
            RoomModel room = OpenRoomMenu(game, templateId);
            Click("CharacterSlot0");
            Click(character);
            Click("closeButton");
            Click("closeButton");
            return room;
        }

        [Fact]
        public void AWorkerAndTheLeaderAssignedInTheRoomMenuStaffTheRoomsOnClientAndServer()
        {
            using (TestGame game = new TestGame())
            {
                Click("closeButton");
                RoomModel junkyard = Staff(game, "junkyard", "AssignCharacter0");
                Assert.True(game.RunUntil(() => ServerRoom(game, junkyard.Id)["workers"].Any()));
                Character farmer = (Character) game.Project<IWarehouse<zaltanix.core.model.character.Character>>().Find((string) ServerRoom(game, junkyard.Id)["workers"][0]);
                Assert.Equal(junkyard, farmer.AssignedRoom);

                RoomModel warehouse = Staff(game, "warehouse", "AssignCharacter1");
                Assert.True(game.RunUntil(() => ServerRoom(game, warehouse.Id)["fighters"].Any()));
                Assert.Equal((string) ServerRoom(game, warehouse.Id)["fighters"][0], warehouse.GetFighter(0).Id);
                Assert.Equal(junkyard, farmer.AssignedRoom);

                RoomModel headquarters = Staff(game, "headquarters", "AssignCharacter2");
                Assert.True(game.RunUntil(() => game.Log.Any(line => line.StartsWith("[GameAnalytics] design Room:Fighters:headquarters:"))));
                Assert.True(headquarters.GetFighter(0).IsLeader);
                Assert.Equal((string) ServerRoom(game, headquarters.Id)["fighters"][0], headquarters.GetFighter(0).Id);
                Assert.Contains("[GameAnalytics] design Room:Fighters:headquarters:" + headquarters.GetFighter(0).Template.id + " 0", game.Log);

                // The warehouse's fighter made the leader, once the player accepts taking him from his room, leaves the warehouse.
                Character guard = warehouse.GetFighter(0);
                OpenRoomMenu(game, "headquarters");
                Click("CharacterSlot0");
                Click(Object.FindObjectsOfType<Zaltanix.Zombies.Views.Characters.CharacterWidgetView>().First(widget => widget.Model == guard && widget.name.StartsWith("AssignCharacter")).name);
                Click("AcceptButton");
                Assert.Same(guard, headquarters.GetFighter(0));
                Assert.DoesNotContain(guard, warehouse.Fighters);
            }
        }

        [Fact]
        public void ARoomTakesNoMoreStaffThanItsSlotsOnClientAndServer()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel junkyard = game.Scene<BaseCampController>().View.Model.First(r => r.Template.id == "junkyard");
                Character[] workers = game.Scene<BaseCampController>().View.Model.Characters.Where(c => c.Role == CharacterStaticModel.ERole.Worker).ToArray();
                List<RoomOperationFailedEvent> failed = new List<RoomOperationFailedEvent>();
                game.Project<Zaltanix.Kernel.IMessageBusGlobalSubscriber>().Subscribe<RoomOperationFailedEvent>(e => failed.Add((RoomOperationFailedEvent) e));
                Assert.Equal(1, junkyard.WorkerSlotsCount);
                Assert.True(junkyard.AssignWorker(workers[0], 0));
                game.Scene<RoomSystem>().UpdateWorkersAssigment(new[] {workers[0].Id});
                Assert.True(game.RunUntil(() => ServerRoom(game, junkyard.Id)["workers"].Count() == 1));

                Assert.True(junkyard.UnassignWorker(workers[0]));
                Assert.Null(workers[0].AssignedRoom);
                Assert.True(junkyard.AssignWorker(workers[1], 0));
                game.Scene<RoomSystem>().UpdateWorkersAssigment(new[] {workers[1].Id});
                Assert.True(game.RunUntil(() => failed.Count == 1));
                Assert.Equal("UPDATE_WORKERS", failed[0].Operation);
                Assert.Equal(zaltanix.ErrorCodes.BuildingsMaxQuantity, failed[0].ErrorCode);
                Assert.Equal(workers[0].Id, (string) ServerRoom(game, junkyard.Id)["workers"][0]);
            }
        }

        // The player's headquarters at level 1 with materials to spare, as the server keeps them, the game restarted on them.
        private static void HeadquartersAtLevel1(TestGame game)
        {
            GameServer.Player player = GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId);
            player.DynamicData["buildings"]["MAIN_BUILDING-" + player.IdUser]["level"] = 1;
            player.SetResource("materials", 2000);
            game.Restart();
        }

        private static void BuyImprovement()
        {
            Click("cannon");
            Click("roomImprovementInfoWidget/priceButton");
            Click("roomImprovementInfoWidget/confirmButton");
        }

        [Fact]
        public void AnImprovementIsBuiltInItsRoomAndUpgradedFromTheRoomMenu()
        {
            using (TestGame game = new TestGame())
            {
                HeadquartersAtLevel1(game);
                Click("closeButton");
                RoomModel headquarters = OpenRoomMenu(game, "headquarters");
                BuyImprovement();
                Assert.Contains("UI_BuildImprovementsMenu", GameHost.VisibleMenus());
                Click("saveButton");
                Assert.True(game.RunUntil(() => ServerRoom(game, headquarters.Id)["improvements"][1].Type == JTokenType.String));
                string cannon = (string) ServerRoom(game, headquarters.Id)["improvements"][1];
                Assert.Equal(cannon, headquarters.GetImprovement("cannon").Id);
                Assert.Equal(1700, GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId).GetResource("materials"));

                OpenRoomMenu(game, "headquarters");
                BuyImprovement();
                Assert.True(game.RunUntil(() => (int) GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId).DynamicData["improvements"][cannon]["level"] == 1));
                Assert.Equal(1, headquarters.GetImprovement("cannon").Level);
                Assert.Equal(900, game.Project<UserController>().GetResourceAmount("materials"));
            }
        }

        [Fact]
        public void AnImprovementNeedsItsRoomsLevelOnTheServerAndItsCostOnTheClient()
        {
            using (TestGame game = new TestGame())
            {
                RoomSystem rooms = game.Scene<RoomSystem>();
                RoomModel headquarters = game.Scene<BaseCampController>().View.Model.First(r => r.Template.id == "headquarters");
                List<RoomImprovementOperationFailedEvent> failed = new List<RoomImprovementOperationFailedEvent>();
                game.Project<Zaltanix.Kernel.IMessageBusGlobalSubscriber>().Subscribe<RoomImprovementOperationFailedEvent>(e => failed.Add((RoomImprovementOperationFailedEvent) e));
                string main = headquarters.MainImprovement.Id;
                Assert.True(rooms.UpgradeImprovement(headquarters.Id, main));
                Assert.True(game.RunUntil(() => failed.Count == 1));
                Assert.Equal(zaltanix.ErrorCodes.BuildingsInvalidLevel, failed[0].ErrorCode);
                Assert.Equal(0, (int) GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId).DynamicData["improvements"][main]["level"]);

                // An improvement that can't be placed where it's asked for costs nothing.
                int materials = game.Project<UserController>().GetResourceAmount("materials");
                string cannon = rooms.CreateImprovementPlaceholder(headquarters.Id, "cannon").Id;
                Assert.False(rooms.CreateImprovement(headquarters.Id, cannon, 1, 99, 99, Zaltanix.Zombies.Model.Rooms.Improvements.RoomImprovement.EOrientation.None));
                Assert.Equal(materials, game.Project<UserController>().GetResourceAmount("materials"));

                game.Project<UserController>().SpendResource("materials", game.Project<UserController>().GetResourceAmount("materials"));
                Assert.Null(rooms.CreateImprovementPlaceholder(headquarters.Id, "cannon"));
            }
        }

        // The player taps a room in the edit mode and drags it by its first cell to the given cell.
        private static RoomModel DragRoom(TestGame game, string templateId, int x, int y)
        {
            RoomModel room = game.Scene<BaseCampController>().View.Model.First(r => r.Template.id == templateId);
            float[] from = Scenes.TapOn(room.X + 0.5f, room.Y + 0.5f).Split(' ').Select(float.Parse).ToArray();
            float[] to = Scenes.TapOn(x + 0.5f, y + 0.5f).Split(' ').Select(float.Parse).ToArray();
            GameHost.Tap(from[0], from[1]);
            GameHost.Drag(from[0], from[1], to[0], to[1]);
            GameHost.Frames(5);
            return room;
        }

        [Fact]
        public void ARoomDraggedInTheEditModeIsSavedOnTheServer()
        {
            using (TestGame game = new TestGame())
            {
                Click("closeButton");
                Click("editButton");
                Assert.Contains("UI_EditMenu", GameHost.VisibleMenus());
                RoomModel warehouse = DragRoom(game, "warehouse", 12, 3);
                Click("saveButton");
                Assert.True(game.RunUntil(() => (int) ServerRoom(game, warehouse.Id)["x"] == 12));
                Assert.Equal(3, (int) ServerRoom(game, warehouse.Id)["y"]);
                Assert.Same(warehouse, game.Scene<BaseCampController>().View.Model.GetRoom(13, 3));
                Assert.Equal(game.Scene<BaseCampController>().View.Model.Distinct(), game.Scene<BaseCampController>().View.Model);
                Assert.Equal(Zaltanix.Zombies.Controllers.States.StatesController.STATE_MANAGEMENT, game.Scene<Zaltanix.Zombies.Controllers.States.StatesController>().CurrentStateId);
            }
        }

        [Fact]
        public void ARoomLeftWhereItCannotStandIsNotSavedAndALayoutTheServerRefusesIsNotKept()
        {
            using (TestGame game = new TestGame())
            {
                BaseCampController controller = game.Scene<BaseCampController>();
                Click("closeButton");
                Click("editButton");
                RoomModel warehouse = DragRoom(game, "warehouse", 2, 5);
                Click("saveButton");
                Assert.Contains("UI_EditMenu", GameHost.VisibleMenus());
                Assert.False(controller.IsValidLayout(controller.View.Model));
                string[] improvements = warehouse.Data.improvements;
                string mainImprovement = warehouse.Data.main_improvement;
                Click("cancelButton");
                warehouse = controller.View.Model.GetRoomById(warehouse.Id);
                Assert.Equal(5, warehouse.X);
                Assert.Equal(improvements, warehouse.Data.improvements);
                Assert.Equal(mainImprovement, warehouse.Data.main_improvement);
                Assert.True(controller.IsValidLayout(controller.View.Model));

                warehouse.Y = 5;
                game.Scene<RoomSystem>().UpdateLayout(controller.View.Model);
                Assert.True(game.RunUntil(() => game.Log.Any(line => line.EndsWith("Finished with error /RoomService/UpdateLayout_0"))));
                Assert.Equal(3, (int) ServerRoom(game, warehouse.Id)["y"]);
            }
        }

        // The headquarters at level 1 with a cannon built, its improvements' edit menu opened from the room menu's edit button.
        private static RoomModel EditHeadquartersImprovements(TestGame game)
        {
            HeadquartersAtLevel1(game);
            Click("closeButton");
            OpenRoomMenu(game, "headquarters");
            BuyImprovement();
            Click("saveButton");
            RoomModel headquarters = OpenRoomMenu(game, "headquarters");
            Click("EditButton");
            GameHost.Frames(60);
            Assert.Contains("UI_EditImprovementsMenu", GameHost.VisibleMenus());
            return headquarters;
        }

        // The player taps an improvement and drags it to the given cell of its room's grid.
        private static void DragImprovement(TestGame game, RoomModel room, Zaltanix.Zombies.Model.Rooms.Improvements.RoomImprovement improvement, int x, int y)
        {
            Zaltanix.Zombies.Views.Rooms.RoomView view = game.Scene<Zaltanix.Zombies.Controllers.Rooms.RoomController>().FindView(room);
            Vector2Int from = ImprovementTaps.TapOnCell(view, improvement.X, improvement.Y), to = ImprovementTaps.TapOnCell(view, x, y);
            GameHost.Tap(from.x, from.y);
            GameHost.Drag(from.x, from.y, to.x, to.y);
            GameHost.Frames(5);
        }

        private static JToken ServerImprovement(TestGame game, string id)
        {
            return GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId).DynamicData["improvements"][id];
        }

        [Fact]
        public void AnImprovementDraggedInTheEditImprovementsMenuIsSavedOnTheServer()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel headquarters = EditHeadquartersImprovements(game);
                var cannon = headquarters.GetImprovement("cannon");
                DragImprovement(game, headquarters, cannon, 5, 0);
                Click("saveButton");
                Assert.True(game.RunUntil(() => (int) ServerImprovement(game, cannon.Id)["x"] == 5));
                Assert.Equal(5, cannon.X);
                Assert.Same(cannon, headquarters.ImprovementsGrid[5, 0]);
            }
        }

        [Fact]
        public void AGroundImprovementRaisedIsNotSavedAndTheServerRefusesOneOutOfTheRoom()
        {
            using (TestGame game = new TestGame())
            {
                RoomModel headquarters = EditHeadquartersImprovements(game);
                var cannon = headquarters.GetImprovement("cannon");
                DragImprovement(game, headquarters, cannon, 1, 1);
                Click("saveButton");
                Assert.Contains("UI_EditImprovementsMenu", GameHost.VisibleMenus());
                Click("cancelButton");
                Assert.Same(cannon, headquarters.ImprovementsGrid[0, 0]);

                List<RoomOperationFailedEvent> failed = new List<RoomOperationFailedEvent>();
                game.Project<Zaltanix.Kernel.IMessageBusGlobalSubscriber>().Subscribe<RoomOperationFailedEvent>(e => failed.Add((RoomOperationFailedEvent) e));
                cannon.X = 6;
                Assert.True(game.Scene<RoomSystem>().UpdateInternalLayout(headquarters.Id));
                Assert.True(game.RunUntil(() => failed.Count == 1));
                Assert.Equal("UPDATE_LAYOUT", failed[0].Operation);
                Assert.Equal(0, (int) ServerImprovement(game, cannon.Id)["x"]);
            }
        }
    }
}
