using System;
using System.Linq;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Views.Obstacles.Static;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Squads;
using Zaltanix.Zombies.Views.Skills;
using Zaltanix.Zombies.Views.Projectiles;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Controllers.States;
using Zaltanix.Zombies.Controllers.Squads;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Game;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class BattleTests
    {
        // Arena → the nickname a guest sets first → enemy provider → scene 2 with the opponent's base from /Matchmaking/AttackEnemy, in the deploy state.
        private static Battle EnterPvpBattle(TestGame game)
        {
            Assert.True(GameHost.Click("battleButton"));
            Assert.True(GameHost.Type("inputField", "Rider"));
            Assert.True(GameHost.Click("acceptButton"));
            Assert.True(game.RunUntil(() => GameHost.Kernel.CurrentScene.id == 2 && GameHost.Kernel.IsIdle, 1200));
            return game.Project<Battle>();
        }

        // The city's world map → a chapter → its attack widget: scene 2 with the base of the chapter's next level, in the deploy state.
        private static Battle EnterPvELevel(TestGame game)
        {
            Assert.True(GameHost.Click("worldMapButton"));
            Assert.True(GameHost.Click("chapter_1Widget"));
            Assert.True(GameHost.Click("pveAttackWidget/AttackButton"));
            Assert.True(game.RunUntil(() => GameHost.Kernel.CurrentScene.id == 2 && GameHost.Kernel.IsIdle, 1200));
            return game.Project<Battle>();
        }

        // The deploy state's tap: the log names where the deploy areas are on screen once the camera has come to them.
        private static void Deploy(TestGame game, int area = 0)
        {
            Assert.True(game.RunUntil(() => game.Log.Any(line => line.StartsWith("Deploy areas")), 600));
            string[] taps = game.Log.Last(line => line.StartsWith("Deploy areas")).Replace(",", "").Replace(";", "").Split(' ');
            GameHost.Tap(float.Parse(taps[4 + 4 * area]), float.Parse(taps[5 + 4 * area]));
        }

        // The gameplay menu's squad widget dragged onto a room, where the log says the room is on screen.
        private static void SendSquadTo(TestGame game, string roomId)
        {
            string[] taps = game.Log.Last(line => line.StartsWith("Deploy areas")).Replace(",", "").Split(' ');
            int room = Array.IndexOf(taps, roomId);
            Assert.True(GameHost.Drag("squadParent/draggableWidget", float.Parse(taps[room + 2]), float.Parse(taps[room + 3])));
        }

        [Fact]
        public void TappingTheDeployAreaSpawnsTheSquadThereAndStartsTheBattle()
        {
            using (TestGame game = new TestGame())
            {
                Battle battle = EnterPvpBattle(game);
                Assert.True(game.RunUntil(() => game.Log.Any(line => line.StartsWith("Deploy areas")), 600));
                GameHost.Tap(1280, 287);
                GameHost.Frames(120);
                Assert.Equal("Deploy", game.Scene<StatesController>().CurrentStateId);

                Deploy(game);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                Assert.False(battle.Paused);
                Assert.Contains("UI_GameplayMenu", GameHost.VisibleMenus());
                float left = game.Scene<BaseCampController>().View.leftDeployArea.position.x;
                foreach (Character character in battle.localPlayerSquad.Characters.Where(character => character != null))
                {
                    CharacterView view = game.Scene<CharactersController>().FindView(character);
                    Assert.True(view.gameObject.activeInHierarchy);
                    Assert.InRange(view.transform.position.x, left - 5f, left + 5f);
                    Assert.Same(game.Scene<Faction>("player"), character.Faction);
                }
            }
        }

        [Fact]
        public void ArenaBattleEntersTheOpponentsBaseAndSurrenderingGoesBackToTheCity()
        {
            using (TestGame game = new TestGame())
            {
                GameServer.Player player = GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
                Battle battle = EnterPvpBattle(game);

                GameServer.Player rival = GameHost.Server.FindPlayer(battle.opponentId);
                string headquarters = "headquarters-" + rival.IdUser;
                Assert.Contains(headquarters, battle.opponent.Rooms);
                Assert.Equal(rival.Nick, battle.opponentUser.nick.Value);
                Assert.Equal(new[] {"warehouse-" + rival.IdUser}, battle.plunderables.Keys.ToArray());
                Assert.NotNull(game.Scene<RoomController>().FindView(game.Project<IWarehouse<RoomModel>>().Find(headquarters)));
                Assert.Equal("Deploy", game.Scene<StatesController>().CurrentStateId);
                Assert.Equal(999, player.GetResource("supplies"));
                Assert.Equal((string) player.User["lastBattleToken"], game.Project<UserModel>("localplayer").lastBattleToken);

                Assert.True(GameHost.Click("closeButton"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => game.Find<PvpBattleResultPopup>()?.ContinueButton.gameObject.activeInHierarchy == true));
                GameHost.Click("ContinueButton");
                Assert.True(game.RunUntil(() => game.Log.Count(line => line == "Kernel: TaskShowOfferMenu") == 2, 1200));
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
            }
        }

        // The squad sent to the rival's warehouse (the gameplay menu's squad widget dropped onto the room) walks the pathfinder's path from the deploy area up into it.
        [Fact]
        public void TheSquadSentToARoomWalksThePathIntoIt()
        {
            using (TestGame game = new TestGame())
            {
                Battle battle = EnterPvpBattle(game);
                Deploy(game);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                RoomModel warehouse = game.Project<IWarehouse<RoomModel>>().Find("warehouse-" + battle.opponentId);
                SendSquadTo(game, warehouse.Id);
                CharacterView[] squad = battle.localPlayerSquad.Characters.Where(character => character != null).Select(character => game.Scene<CharactersController>().FindView(character)).ToArray();
                Assert.True(game.RunUntil(() => squad.All(view => view.MovementController.Locomotion.State == AdvancedLocomotion.EState.Moving), 120));
                Assert.True(game.RunUntil(() => squad.All(view => view.MovementController.Locomotion.State == AdvancedLocomotion.EState.Idle), 1200));
                foreach (CharacterView view in squad)
                {
                    Assert.InRange(view.transform.position.y, warehouse.Y * 3f, warehouse.Y * 3f + 1f);
                    Assert.InRange(view.transform.position.x, warehouse.X * 4f, (warehouse.X + warehouse.Width) * 4f);
                }
            }
        }

        // The squad deployed on the right and sent to the warehouse beyond the headquarters meets the headquarters' door (its health from the room's walls) on
        // the way: the sight finds it in the path, the attack trees strike it through the weapons until it breaks; its fall discovers the rooms on both sides, the
        // squad destroys the junkyard's scrap press (an improvement that is no defence) and the rival's leader fights the squad until his health runs out; his
        // death reaches the battle, which counts its primary goal done. In the warehouse the squad destroys the crate: the plunder ends the battle in victory; the
        // result popup sends the plundered warehouse to the server (BattleSystem.Plunder → /Matchmaking/BattleEnd), which moves its materials from the rival to
        // the player; continue goes back to the city.
        [Fact]
        public void TheSquadBreaksInBeatsTheLeaderAndPlundersTheWarehouseAndTheServerMovesThePlunder()
        {
            using (TestGame game = new TestGame())
            {
                GameServer.Player player = GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
                Battle battle = EnterPvpBattle(game);
                GameServer.Player rival = GameHost.Server.FindPlayer(battle.opponentId);
                int materials = player.GetResource("materials"), rivalMaterials = rival.GetResource("materials");
                RoomModel warehouse = game.Project<IWarehouse<RoomModel>>().Find("warehouse-" + battle.opponentId);
                Vector3 crate = game.Scene<RoomImprovementsController>().FindView(warehouse.MainImprovement).transform.position;
                Assert.InRange(crate.x, warehouse.X * 4f, (warehouse.X + warehouse.Width + 1) * 4f);
                Assert.InRange(crate.y, warehouse.Y * 3f, (warehouse.Y + 1) * 3f);
                Deploy(game, 1);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                RoomModel headquarters = game.Project<IWarehouse<RoomModel>>().Find("headquarters-" + battle.opponentId);
                RoomModel junkyard = game.Project<IWarehouse<RoomModel>>().Find("junkyard-" + battle.opponentId);
                DoorObstacleView door = game.Scene<DoorObstaclesController>().Select(model => game.Scene<DoorObstaclesController>().Find(m => m == model)).Single(view => view.NeighborRooms.Count == 2 && view.NeighborRooms.Contains(headquarters) && view.NeighborRooms.Contains(junkyard));
                GameObject press = game.Scene<RoomImprovementsController>().FindView(junkyard.MainImprovement).gameObject;
                Assert.Equal(300, door.Model.HealthPoints);
                SendSquadTo(game, warehouse.Id);
                Time.timeScale = 3f;
                Assert.True(game.RunUntil(() => battle.discoveredRooms.Contains(headquarters), 1800));
                Assert.Contains(game.Log, line => line.StartsWith("Battle: " + door.name + " broken"));
                Assert.True(game.RunUntil(() => battle.opponentLeader.IsDead && !press.activeSelf, 1800));
                Assert.Equal(0f, junkyard.MainImprovement.HealthPoints);
                Assert.Equal(0f, game.Scene<CharactersController>().FindView(battle.opponentLeader).Health.HealthPoints);
                Assert.Contains(battle.localPlayerSquad.Characters, character => character != null && character.HealthPoints < character.HealthPointsCapacity);
                Assert.Equal(Battle.BATTLE_RESULT.VICTORY, battle.result.Value);
                Assert.True(game.RunUntil(() => battle.finished.Value, 3600));
                Time.timeScale = 1f;
                int plunder = battle.plunderables[warehouse.Id];
                Assert.True(warehouse.hasBeenPlundered);
                Assert.Contains("Plunder amount: " + plunder, game.Log);
                Assert.True(game.RunUntil(() => game.Find<PvpBattleResultPopup>()?.ContinueButton.gameObject.activeInHierarchy == true));
                Assert.True(game.RunUntil(() => player.GetResource("materials") == materials + plunder));
                Assert.Equal(rivalMaterials - plunder, rival.GetResource("materials"));
                Assert.True(GameHost.Click("ContinueButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                GameObject exit = game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().transform.Find("exitButton").gameObject;
                Assert.True(game.RunUntil(() => exit.activeSelf || !GameHost.Click("backgroundButton")));
                Assert.True(GameHost.Click("exitButton"));
                Assert.True(game.RunUntil(() => game.Log.Count(line => line == "Kernel: TaskShowOfferMenu") == 2, 1200));
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
            }
        }

        // The rival's blows that kill the last of the squad end the battle: a defeat, sent to the server.
        [Fact]
        public void WhenTheWholeSquadDiesTheBattleEndsInDefeat()
        {
            using (TestGame game = new TestGame())
            {
                Battle battle = EnterPvpBattle(game);
                Deploy(game);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                CharacterView leader = game.Scene<CharactersController>().FindView(battle.opponentLeader);
                Character[] squad = battle.localPlayerSquad.Characters.Where(character => character != null).ToArray();
                foreach (Character character in squad)
                {
                    Assert.False(battle.finished.Value);
                    CharacterView view = game.Scene<CharactersController>().FindView(character);
                    for (int blow = 0; blow < 100 && !character.IsDead; blow++)
                    {
                        view.Health.ApplyDamage(leader, 50f);
                    }
                    Assert.True(character.IsDead);
                }
                Assert.True(battle.finished.Value);
                Assert.Equal(Battle.BATTLE_RESULT.DEFEAT, battle.result.Value);
                Assert.True(game.RunUntil(() => game.Find<PvpBattleResultPopup>()?.ContinueButton.gameObject.activeInHierarchy == true));
                GameServer.Player player = GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
                Assert.True(game.RunUntil(() => player.DynamicData["combatLogEntries"].Children().Any()));
            }
        }

        // The battle's three minutes run out (the engine runs six times faster) with the rival's leader alive in its headquarters and nothing plundered: a defeat.
        [Fact]
        public void WhenTheBattleTimeRunsOutTheResultReachesTheServerAndContinueGoesBackToTheCity()
        {
            using (TestGame game = new TestGame())
            {
                GameServer.Player player = GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
                Battle battle = EnterPvpBattle(game);
                int elo = player.GetResource("elo");
                Deploy(game);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                Time.timeScale = 6f;
                Assert.True(game.RunUntil(() => battle.finished.Value, 2400));
                Time.timeScale = 1f;
                Assert.Equal("Hockey", battle.opponentLeader.TemplateId);
                Assert.Equal(Battle.BATTLE_RESULT.DEFEAT, battle.result.Value);
                Assert.True(game.RunUntil(() => game.Find<PvpBattleResultPopup>()?.ContinueButton.gameObject.activeInHierarchy == true));
                Assert.True(game.RunUntil(() => player.DynamicData["combatLogEntries"].Children().Any()));
                Assert.Equal(elo - Math.Min(elo, battle.eloOnDefeat), player.GetResource("elo"));
                Assert.True(GameHost.Click("ContinueButton"));
                Assert.True(game.RunUntil(() => game.Log.Count(line => line == "Kernel: TaskShowOfferMenu") == 2, 1200));
                Assert.Equal(1, GameHost.Kernel.CurrentScene.id);
            }
        }

        // The Sheriff's skill widget dragged onto the headquarters the squad is sent to: the skill is valid there, he goes there, his skill tree performs it (SheriffSkillPerformer)
        // once the rival leader inside is on sight with no door between, its shots (projectiles; his weapon fires bullets) hit the living leader and its cooldown starts: the widget
        // can't be dragged again (a drag starts nothing) until the cooldown is over.
        [Fact]
        public void TheSheriffsSkillDraggedOntoTheHeadquartersIsPerformedThereAndThenCoolsDown()
        {
            using (TestGame game = new TestGame())
            {
                Battle battle = EnterPvpBattle(game);
                Deploy(game);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                SendSquadTo(game, "headquarters-" + battle.opponentId);
                string[] taps = game.Log.Last(line => line.StartsWith("Deploy areas")).Replace(",", "").Split(' ');
                int room = Array.IndexOf(taps, "headquarters-" + battle.opponentId);
                Assert.True(GameHost.Drag("skillsParent/draggableWidget", float.Parse(taps[room + 2]), float.Parse(taps[room + 3])));
                CharacterView sheriff = game.Scene<CharactersController>().FindView(battle.localPlayerSquad.Characters.First(c => c != null && c.TemplateId == "Sheriff"));
                Assert.True(sheriff.IsSkillOnProgress);
                CharacterView leader = game.Scene<CharactersController>().FindView(battle.opponentLeader);
                int shotsOnLiveLeader = 0;
                leader.Health.MessageBus.Subscribe<Health.DamagedEvent>(e => shotsOnLiveLeader += UnityEngine.Object.FindObjectsOfType<ProjectileView>().Count(shot => shot.Model.target == (ITargeteable) leader && shot.Model.sourceLogic == (ITargeteable) sheriff));
                Assert.True(game.RunUntil(() => game.Log.Any(line => line.StartsWith("Battle: " + sheriff.Model.Id + " performed SKILL_QUICK_DRAW, cooldown 10 s")), 3000));
                Assert.False(sheriff.IsSkillOnProgress);
                Assert.True(game.RunUntil(() => shotsOnLiveLeader > 0, 300));
                SkillView skill = UnityEngine.Object.FindObjectsOfType<SkillView>().Single(view => view.Model == sheriff.Model);
                Assert.False(skill.draggableWidget.enabled);
                GameHost.Drag("skillsParent/draggableWidget", float.Parse(taps[room + 2]), float.Parse(taps[room + 3]));
                Assert.False(sheriff.IsSkillOnProgress);
                Assert.True(game.RunUntil(() => skill.draggableWidget.enabled, 900));
            }
        }

        // The chapter's first level (Level.BaseCamp handed on as the rival's data, its supermarket shown by SupermarketView): the squad breaks into the
        // headquarters, the warehouse beside it is discovered,
        // its zombie killed and its crate plundered: a PvE victory; the result popup ends the level on the server (BattleSystem.EndLevel → /User/EndLevel),
        // which keeps the chapter's progress and gives the warehouse's materials; continue (the prize's gacha) goes back to the city.
        [Fact]
        public void AChapterLevelEnteredFromTheWorldMapIsWonAndItsEndReachesTheServer()
        {
            using (TestGame game = new TestGame())
            {
                GameServer.Player player = GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
                int materials = player.GetResource("materials"), supplies = player.GetResource("supplies");
                Battle battle = EnterPvELevel(game);
                Assert.Equal(Battle.GAME_MODE.PVE, battle.gameMode);
                Assert.Equal(new object[] {"chapter_1", 0}, new object[] {battle.chapter, battle.nextLevel});
                Assert.Equal(new[] {"chapter_1_level_1_warehouse5_3"}, battle.warehouses.Select(room => room.Id).ToArray());
                Assert.IsType<Zaltanix.Zombies.Views.Rooms.SupermarketView>(game.Scene<RoomController>().FindView(game.Project<IWarehouse<RoomModel>>().Find("chapter_1_level_1_supermarket_a12_3")));
                Deploy(game);
                Assert.True(game.RunUntil(() => game.Scene<StatesController>().CurrentStateId == "Battle", 600));
                SendSquadTo(game, "headquarters-chapter_1_level_1");
                Time.timeScale = 3f;
                Assert.True(game.RunUntil(() => battle.finished.Value, 3600));
                Time.timeScale = 1f;
                Assert.Equal(Battle.BATTLE_RESULT.VICTORY, battle.result.Value);
                Assert.Contains("Plunder amount: 200", game.Log);
                Assert.True(game.RunUntil(() => game.Find<PveBattleResultPopup>()?.widgetContainer.activeInHierarchy == true));
                Assert.True(GameHost.Click("ContinueButton"));
                Assert.Equal(0, (int) player.DynamicData["progress"]["chapter_1"]["currentLevel"]);
                Assert.Equal(new[] {materials + 200, supplies - 1}, new[] {player.GetResource("materials"), player.GetResource("supplies")});
                Assert.Equal(0, game.Project<GameDynamicModel>("localplayer").GetProgressByTemplateId("chapter_1").currentLevel);
                GameObject exit = game.Find<Zaltanix.Zombies.UI.Menus.Gacha.GachaOpeningMenu>().transform.Find("exitButton").gameObject;
                Assert.True(game.RunUntil(() => exit.activeSelf || !GameHost.Click("backgroundButton")));
                Assert.True(GameHost.Click("exitButton"));
                Assert.True(game.RunUntil(() => game.Log.Count(line => line == "Kernel: TaskShowOfferMenu") == 2, 1200));
            }
        }

        // A chapter plays the level after the progress the server keeps; a level given up (a defeat) is sent to the server, costs its supplies and does not advance it.
        [Fact]
        public void AChapterPlaysTheLevelAfterItsProgressAndALostLevelDoesNotAdvanceIt()
        {
            using (TestGame game = new TestGame())
            {
                GameServer.Player player = GameHost.Server.FindPlayer(game.Project<UserModel>("localplayer").id_user);
                player.DynamicData["progress"]["chapter_1"] = new Newtonsoft.Json.Linq.JObject {["id"] = "chapter_1", ["currentLevel"] = 0};
                game.Restart();
                int supplies = player.GetResource("supplies"), materials = player.GetResource("materials");
                Battle battle = EnterPvELevel(game);
                Assert.Equal(1, battle.nextLevel);
                Assert.Contains(game.Scene<BaseCampController>().View.Model, room => room.Id == "headquarters-chapter_1_level_2");
                Assert.Equal(300, battle.plunderables.Single().Value);
                Assert.True(GameHost.Click("closeButton"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.Equal(Battle.BATTLE_RESULT.DEFEAT, battle.result.Value);
                Assert.True(game.RunUntil(() => player.GetResource("supplies") == supplies - 1));
                Assert.Equal(0, (int) player.DynamicData["progress"]["chapter_1"]["currentLevel"]);
                Assert.Equal(materials, player.GetResource("materials"));
                Assert.True(game.RunUntil(() => game.Find<PveBattleResultPopup>()?.widgetContainer.activeInHierarchy == true));
                Assert.True(GameHost.Click("ContinueButton"));
                Assert.True(game.RunUntil(() => game.Log.Count(line => line == "Kernel: TaskShowOfferMenu") == 3, 1200));
                Assert.Equal(1, EnterPvELevel(game).nextLevel);
            }
        }
    }
}
