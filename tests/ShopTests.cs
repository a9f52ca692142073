using System.Linq;
using zaltanix.corebase.user;
using zaltanix.inapp;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Xunit;

namespace Zaltanix.Zombies.Tests
{
    public class ShopTests
    {
        private static GameServer.Player Player
        {
            get { return GameHost.Server.Players.Single(); }
        }

        [Fact]
        public void ThePaidWelcomeOfferCreditsItsPackAndOpensItsBox()
        {
            using (TestGame game = new TestGame())
            {
                UserController user = game.Project<UserController>();
                int gems = user.GetResourceAmount("gems");
                Billing.Store.Pay("com.zaltanix.zombies.welcome_pack");

                Assert.True(GameHost.Click("payButton"));

                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.Equal(gems + 300, user.GetResourceAmount("gems"));
                Assert.Equal(gems + 300, Player.GetResource("gems"));
                Assert.NotEmpty(game.Find<GachaOpeningMenu>().Prizes);
                Assert.DoesNotContain("UI_NewOfferMenu", GameHost.VisibleMenus());
            }
        }

        [Fact]
        public void AnUnpaidOrSoldOutOfferCreditsNothing()
        {
            using (TestGame game = new TestGame())
            {
                int gems = Player.GetResource("gems");
                Assert.True(GameHost.Click("payButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_ConfirmationPopup")));
                Assert.Equal(gems, Player.GetResource("gems"));

                ISalesSystem sales = game.Project<ISalesSystem>();
                string result = null;
                Billing.Store.Pay("com.zaltanix.zombies.welcome_pack");
                sales.Purchase("WELCOME", reply => result = "bought", () => result = "refused");
                Assert.True(game.RunUntil(() => result != null));
                Assert.Equal("bought", result);
                result = null;
                Billing.Store.Pay("com.zaltanix.zombies.welcome_pack");
                sales.Purchase("WELCOME", reply => result = "bought", () => result = "refused");
                Assert.True(game.RunUntil(() => result != null));
                Assert.Equal("refused", result);
                Assert.Equal(gems + 300, Player.GetResource("gems"));
            }
        }
    }
}
