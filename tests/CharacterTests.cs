using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.Squads;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.Systems;
using zaltanix.corebase;
using Xunit;
using ConfigurationStaticModel = Zaltanix.Zombies.Model.Config.ConfigurationStaticModel;
using ItemSystem = Zaltanix.Zombies.Systems.ItemSystem;
using Player = GameServer.Player;

namespace Zaltanix.Zombies.Tests
{
    // The squad, character level-up and item upgrade, from the squad menu to the server stand-in.
    public class CharacterTests
    {
        private static IEnumerable<string> ServerSquadIds()
        {
            return GameHost.Server.Players.Single().DynamicData["squads"]["1"]["characterIds"].Select(id => (string) id);
        }

        private static void OpenSquadMenu()
        {
            Assert.True(GameHost.Click("closeButton"));
            Assert.True(GameHost.Click("squadButton"));
            Assert.Contains("UI_SquadMenu", GameHost.VisibleMenus());
        }

        // The sync errors the game raises when the server refuses what it predicted (with the restart on sync error the configuration can ask for: the
        // restart scene's popup, then boot and the city).
        private static List<IMessageBusEvent> SyncErrors(TestGame game)
        {
            ((ConfigurationStaticModel) game.Project<IGameStaticModel>().GetConfiguration()).restart_on_sync_error = true;
            List<IMessageBusEvent> syncErrors = new List<IMessageBusEvent>();
            game.Project<IMessageBusGlobalSubscriber>().Subscribe<SyncErrorEvent>(syncErrors.Add);
            return syncErrors;
        }

        [Fact]
        public void ComposingTheSquadSendsItToTheServer()
        {
            using (TestGame game = new TestGame())
            {
                OpenSquadMenu();
                Squad squad = game.Scene<IWarehouse<Squad>>().Find("1");
                Assert.Equal(new[] {"Sheriff-1", "Biker-1", "Hunter-1"}, squad.Data.characterIds.Take(3));

                Assert.True(GameHost.Click("availableCharactersLayout/CharacterWidgetView(Clone)"));
                Assert.True(GameHost.Click("useButton"));
                Assert.True(GameHost.Click("SquadCharacterSlotWidget"));
                Assert.True(GameHost.Click("closeButton"));

                Assert.Equal("Hockey-1", squad.GetCharacter(0).Id);
                Assert.True(game.RunUntil(() => ServerSquadIds().First() == "Hockey-1"));
                Assert.Equal(new[] {"Hockey-1", "Biker-1", "Hunter-1"}, ServerSquadIds());
            }
        }

        [Fact]
        public void TheSquadSizeIsLimitedByTheMainBuildingLevel()
        {
            using (TestGame game = new TestGame())
            {
                OpenSquadMenu();
                Squad squad = game.Scene<IWarehouse<Squad>>().Find("1");
                GameHost.Click("availableCharactersLayout/CharacterWidgetView(Clone)");
                GameHost.Click("useButton");
                GameHost.Click("SquadCharacterSlotWidget#4");
                Assert.Equal(3, squad.CharactersCount);

                List<IMessageBusEvent> syncErrors = SyncErrors(game);
                game.Project<SquadSystem>().UpdateSquad("1", new[] {"Sheriff-1", "Biker-1", "Hunter-1", "Hockey-1"});
                Assert.True(game.RunUntil(() => syncErrors.Count == 1));
                game.Project<SquadSystem>().UpdateSquad("1", new[] {"Sheriff-1", "Sheriff-1"});
                game.Project<SquadSystem>().UpdateSquad("1", new[] {"Farmer-1"});
                Assert.True(game.RunUntil(() => syncErrors.Count == 3));
                Assert.Equal(new[] {"Sheriff-1", "Biker-1", "Hunter-1"}, ServerSquadIds());
            }
        }

        [Fact]
        public void LevellingUpACharacterSpendsItsFragmentsAndCurrency()
        {
            using (TestGame game = new TestGame())
            {
                OpenSquadMenu();
                Assert.True(GameHost.Click("SquadCharacterSlotWidget"));
                Assert.True(GameHost.Click("upgradeButton"));
                Assert.True(GameHost.Click("progressWidget/priceButton"));
                Assert.True(GameHost.Click("progressWidget/confirmButton"));

                Assert.Equal(1, game.Project<IWarehouse<zaltanix.core.model.character.Character>>().Find("Sheriff-1").Level);
                Assert.Equal(2, game.Project<GameDynamicModel>("localplayer").GetItemQuantity("FRAGMENT_SHERIFF"));
                Player player = GameHost.Server.Players.Single();
                Assert.True(game.RunUntil(() => game.Project<UserModel>("localplayer").resources["characters_currency"].Value == 80));
                Assert.Equal(1, (int) player.DynamicData["characters"]["Sheriff-1"]["level"]);
                Assert.Equal(2, (int) player.DynamicData["items"]["FRAGMENT_SHERIFF-1"]["quantity"]);
                Assert.Equal(80, player.GetResource("characters_currency"));

                // The menu's close button, pressed on the character's details, brings the squad back.
                Assert.True(GameHost.Click("closeButton"));
                Assert.True(UnityEngine.Object.FindObjectOfType<Zaltanix.Zombies.UI.Menus.SquadMenu>().transform.Find("squadWidgetElement").GetComponent<DoozyUI.UIElement>().isVisible);
            }
        }

        [Fact]
        public void ACharacterWithoutEnoughFragmentsDoesNotLevelUp()
        {
            using (TestGame game = new TestGame())
            {
                CharacterSystem characters = game.Scene<CharacterSystem>();
                Assert.False(characters.LevelUp("Biker-1"));

                List<IMessageBusEvent> syncErrors = SyncErrors(game);
                game.Project<GameDynamicModel>("localplayer").GetItem("FRAGMENT_BIKER-1").quantity = 10;
                bool? answer = null;
                Assert.True(characters.LevelUp("Biker-1", ok => answer = ok));
                Assert.True(game.RunUntil(() => answer.HasValue));
                Assert.False(answer.Value);
                Assert.Single(syncErrors);
                Assert.Equal(0, (int) GameHost.Server.Players.Single().DynamicData["characters"]["Biker-1"]["level"]);
                Assert.Contains(game.Log, line => line.Contains("with error NoFragments"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_ConfirmationPopup")));
                Assert.Contains(game.Find<UI.Menus.ConfirmationPopup>().GetComponentsInChildren<TMPro.TextMeshProUGUI>(), label => label.text == Language.Get("UI_SERVER_SYNC", "UI"));
                game.AcceptRestart();
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
            }
        }

        [Fact]
        public void UpgradingAnItemSpendsItsFragmentsAndMaterials()
        {
            using (TestGame game = new TestGame())
            {
                OpenSquadMenu();
                Assert.True(GameHost.Click("SquadCharacterSlotWidget"));
                Assert.True(GameHost.Click("upgradeButton"));
                Assert.True(GameHost.Click("inventoryWidget/priceButton"));
                Assert.True(GameHost.Click("inventoryWidget/confirmButton"));

                Assert.Equal(1, game.Scene<ItemSystem>().FindItem("ITEM_REVOLVER-1").Level);
                Assert.Equal(1, game.Project<GameDynamicModel>("localplayer").GetItemQuantity("FRAGMENT_ITEM_REVOLVER"));
                Assert.Equal(900, game.Project<UserModel>("localplayer").resources["materials"].Value);
                Player player = GameHost.Server.Players.Single();
                Assert.True(game.RunUntil(() => (int) player.DynamicData["items"]["ITEM_REVOLVER-1"]["level"] == 1));
                Assert.Equal(1, (int) player.DynamicData["items"]["FRAGMENT_ITEM_REVOLVER-1"]["quantity"]);
                Assert.Equal(900, player.GetResource("materials"));
            }
        }

        [Fact]
        public void AnItemDoesNotLevelUpWithoutFragmentsOrPastItsMaxLevel()
        {
            using (TestGame game = new TestGame())
            {
                ItemSystem items = game.Scene<ItemSystem>();
                Assert.False(items.LevelUp(items.FindItem("ITEM_BAT-1")));
                Zaltanix.Zombies.Model.Items.Item revolver = items.FindItem("ITEM_REVOLVER-1");
                revolver.Level = revolver.MaxLevel;
                Assert.False(items.LevelUp(revolver));
                revolver.Level = 0;

                List<IMessageBusEvent> syncErrors = SyncErrors(game);
                List<bool> answers = new List<bool>();
                Assert.True(items.LevelUp(revolver, answers.Add));
                game.Project<GameDynamicModel>("localplayer").GetItem("FRAGMENT_ITEM_REVOLVER-1").quantity = 10;
                Assert.True(items.LevelUp(revolver, answers.Add));
                Assert.True(game.RunUntil(() => answers.Count == 2));
                Assert.Equal(new[] {true, false}, answers);
                Assert.Single(syncErrors);
                Assert.Equal(1, (int) GameHost.Server.Players.Single().DynamicData["items"]["ITEM_REVOLVER-1"]["level"]);
            }
        }
    }
}
