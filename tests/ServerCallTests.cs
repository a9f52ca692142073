using System.Linq;
using Newtonsoft.Json.Linq;
using zaltanix.buildings;
using zaltanix.coreserver.calls;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Calls.RoomService.Calls;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.Rooms;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class ServerCallTests
    {
        [Fact]
        public void LoginFillsTheWarehousesFromTheShippedData()
        {
            using (TestGame game = new TestGame())
            {
                string idUser = game.Project<GameStaticModel>().LocalUserId;
                GameServer.Player player = GameHost.Server.FindPlayer(idUser);
                Assert.Contains("Login ok: id user " + idUser, game.Log);
                Assert.Contains(game.Log, line => line.StartsWith("Warehouses: 4 buildings, 3 rooms, 4 improvements"));

                JObject rooms = (JObject) player.DynamicData["rooms"];
                IWarehouse<RoomModel> roomsWarehouse = game.Project<IWarehouse<RoomModel>>();
                Assert.All(rooms.Properties(), room => Assert.NotNull(roomsWarehouse.Find(room.Name)));
                RoomModel junkyard = roomsWarehouse.Find("junkyard-" + idUser);
                Assert.Equal("junkyard", junkyard.Template.id);
                Assert.All(((JObject) player.DynamicData["buildings"]).Properties(), building => Assert.NotNull(game.Project<IWarehouse<Building>>().Find(building.Name)));
                Assert.Equal(1000, game.Project<zaltanix.corebase.user.UserController>().GetResourceAmount("materials"));
            }
        }

        // A call the server refuses (a room it doesn't hold): its error code reaches the fail callback, and the ok callback is not called.
        [Fact]
        public void TheServersRefusalCodeReachesTheFailCallback()
        {
            using (TestGame game = new TestGame())
            {
                CallBase accepted = null, refused = null;
                CallBuild build = game.Project<CallFactory>().Create<CallBuild>();
                build.Id = "no-such-room";
                build.Call(call => accepted = call, call => refused = call);
                Assert.True(game.RunUntil(() => refused != null));
                Assert.Null(accepted);
                Assert.Equal(zaltanix.ErrorCodes.BuildingsNotFound, refused.errorCode);
            }
        }
    }
}
