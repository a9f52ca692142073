using System.Linq;
using Newtonsoft.Json.Linq;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class BaseBuildingTests
    {
        private static GameServer.Player Player(TestGame game)
        {
            return GameHost.Server.FindPlayer(game.Project<GameStaticModel>().LocalUserId);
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
    }
}
