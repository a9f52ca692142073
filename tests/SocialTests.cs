using System.Linq;
using zaltanix.ui;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.Model.User;
using Zaltanix.Zombies.UI.Menus;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class SocialTests
    {
        private static T Menu<T>(string name) where T : Component
        {
            return Object.FindObjectOfType<MenuProvider>().GetComponentsInChildren<T>(true).First(m => m.name == name);
        }

        // From the first screen: the offer closed, the main menu's clan button, the nickname popup when the player is still a guest.
        private static void SetNick(TestGame game, string nick)
        {
            GameHost.Click("closeButton");
            Assert.True(GameHost.Click("clanButton"));
            Assert.True(GameHost.Type("inputField", nick));
            Assert.True(GameHost.Click("acceptButton"));
            Assert.True(game.RunUntil(() => !Menu<NicknameMenu>("UI_Nickname_Popup").IsVisible || Menu<NicknameMenu>("UI_Nickname_Popup").errorLabel.gameObject.activeSelf));
        }

        [Fact]
        public void AGuestSetsANicknameBeforeTheClans()
        {
            using (TestGame game = new TestGame())
            {
                SetNick(game, "Rider");

                Assert.Equal("Rider", (string) GameHost.Server.Players.First().User["nick"]);
                Assert.Equal("Rider", game.Project<UserModel>("localplayer").nick.Value);
                Assert.True(Menu<FactionsMenu>("UI_Factions").IsVisible);
            }
        }
    }
}
