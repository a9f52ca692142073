using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Host;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Systems;
using zaltanix.corebase;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    // Issue 6, jobs 8 to 10: the squad, character level-up and item upgrade, from the squad menu to the server stand-in.
    public class CharacterTests
    {
        private static IEnumerable<string> ServerSquadIds()
        {
            return GameHost.Server.Players.Single().DynamicData["squads"]["1"]["characterIds"].Select(id => (string) id);
        }

        private static void OpenSquadMenu(TestGame game)
        {
            Assert.True(GameHost.Click("closeButton"));
            Assert.True(GameHost.Click("squadButton"));
            Assert.Contains("UI_SquadMenu", GameHost.VisibleMenus());
        }

        [Fact]
        public void ComposingTheSquadSendsItToTheServer()
        {
            using (TestGame game = new TestGame())
            {
                OpenSquadMenu(game);
                Squad squad = game.Scene<IWarehouse<Squad>>().Find("1");
                Assert.Equal(new[] {"Sheriff-1", "Biker-1", "Hunter-1"}, squad.Data.characterIds.Take(3));

                Assert.True(GameHost.Click("availableCharactersLayout/CharacterWidgetView(Clone)"));
                Assert.True(GameHost.Click("useButton"));
                Assert.True(GameHost.Click("SquadCharacterSlotWidget"));
                Assert.True(GameHost.Click("closeButton"));

                Assert.Equal("MAIN_PLAYER-1", squad.GetCharacter(0).Id);
                Assert.True(game.RunUntil(() => ServerSquadIds().First() == "MAIN_PLAYER-1"));
                Assert.Equal(new[] {"MAIN_PLAYER-1", "Biker-1", "Hunter-1"}, ServerSquadIds());
            }
        }

        [Fact]
        public void TheSquadSizeIsLimitedByTheMainBuildingLevel()
        {
            using (TestGame game = new TestGame())
            {
                OpenSquadMenu(game);
                Squad squad = game.Scene<IWarehouse<Squad>>().Find("1");
                GameHost.Click("availableCharactersLayout/CharacterWidgetView(Clone)");
                GameHost.Click("useButton");
                GameHost.Click("SquadCharacterSlotWidget#4");
                Assert.Equal(3, squad.CharactersCount);

                ((ConfigurationStaticModel) game.Project<IGameStaticModel>().GetConfiguration()).restart_on_sync_error = true;
                List<IMessageBusEvent> syncErrors = new List<IMessageBusEvent>();
                game.Project<IMessageBusGlobalSubscriber>().Subscribe<SyncErrorEvent>(syncErrors.Add);
                game.Project<SquadSystem>().UpdateSquad("1", new[] {"Sheriff-1", "Biker-1", "Hunter-1", "MAIN_PLAYER-1"});
                Assert.True(game.RunUntil(() => syncErrors.Count == 1));
                game.Project<SquadSystem>().UpdateSquad("1", new[] {"Sheriff-1", "Sheriff-1"});
                game.Project<SquadSystem>().UpdateSquad("1", new[] {"Farmer-1"});
                Assert.True(game.RunUntil(() => syncErrors.Count == 3));
                Assert.Equal(new[] {"Sheriff-1", "Biker-1", "Hunter-1"}, ServerSquadIds());
            }
        }
    }
}
