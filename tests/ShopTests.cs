using System.Collections.Generic;
using System.Linq;
using zaltanix.corebase.user;
using zaltanix.gacha;
using zaltanix.inapp;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Systems;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Zombies.Host;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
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

        private static void OpenShop(TestGame game)
        {
            Assert.True(GameHost.Click("closeButton"));
            Assert.True(GameHost.Click("shopButton"));
            Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_ShopMenu")));
        }

        [Fact]
        public void GemsBoughtWithRealMoneyAreCreditedOnlyOncePaid()
        {
            using (TestGame game = new TestGame())
            {
                OpenShop(game);
                UserController user = game.Project<UserController>();
                int gems = Player.GetResource("gems");
                Assert.True(GameHost.Click("buyGemsButton"));
                GameHost.Frames(30);
                Assert.Equal(gems, Player.GetResource("gems"));

                ShopInAppItemWidget widget = UnityEngine.Object.FindObjectsOfType<UnityEngine.Transform>().First(t => t.name == "buyGemsButton" && t.gameObject.activeInHierarchy).GetComponentInParent<ShopInAppItemWidget>();
                Billing.Store.Pay(widget.InAppModel.sku);
                Assert.True(GameHost.Click("buyGemsButton"));
                Assert.True(game.RunUntil(() => Player.GetResource("gems") > gems));
                Assert.Equal(gems + widget.InAppModel.amount1, Player.GetResource("gems"));
                Assert.Equal(gems + widget.InAppModel.amount1, user.GetResourceAmount("gems"));
                Assert.Contains(game.Log, line => line.Contains("InApp:Shop:Purchased:" + widget.InAppModel.id));
            }
        }

        [Fact]
        public void AStorageFillAnItemAndCharacterFragmentsAreBoughtWithInGameCurrency()
        {
            using (TestGame game = new TestGame())
            {
                OpenShop(game);
                UserController user = game.Project<UserController>();
                Assert.True(GameHost.Click("fillMaterials"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => Player.GetResource("gems") < 100));
                Assert.Equal(user.GetResourceAmount("materials"), Player.GetResource("materials"));
                Assert.True(Player.GetResource("materials") > 1000);

                int gems = Player.GetResource("gems");
                Assert.True(GameHost.Click("buyItemButton#3"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => Player.GetResource("gems") < gems));
                Assert.Equal(user.GetResourceAmount("gems"), Player.GetResource("gems"));

                Assert.True(GameHost.Click("buyFragmentsButton"));
                Assert.True(game.RunUntil(() => (int) Player.DynamicData["incrementalSales"]["HERO_FRAGMENTS"]["times_purchased"] == 1));
                Assert.Equal(90, Player.GetResource("characters_currency"));
                Assert.Equal(90, user.GetResourceAmount("characters_currency"));
            }
        }

        [Fact]
        public void AGachaBoxBoughtInTheShopOpensAndRevealsItsPrizes()
        {
            using (TestGame game = new TestGame())
            {
                OpenShop(game);
                UserController user = game.Project<UserController>();
                GameHost.Server.Random = new System.Random(5);
                Assert.True(GameHost.Click("buyBoxButton"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.Equal(0, Player.GetResource("gems"));
                Assert.Equal(0, user.GetResourceAmount("gems"));
                Assert.NotEmpty(game.Find<GachaOpeningMenu>().Prizes);
                Assert.Equal(new[] {17, 9}, new[] {"FRAGMENT_SHERIFF-1", "FRAGMENT_BIKER-1"}.Select(id => (int) Player.DynamicData["items"][id]["quantity"]));
                Assert.Equal(new[] {17, 9}, new[] {"FRAGMENT_SHERIFF-1", "FRAGMENT_BIKER-1"}.Select(id => game.Scene<Zaltanix.Zombies.Systems.ItemSystem>().FindItem(id).Quantity));

                UnityEngine.GameObject exit = game.Find<GachaOpeningMenu>().transform.Find("exitButton").gameObject;
                Assert.True(game.RunUntil(() => GameHost.Click("backgroundButton") && exit.activeSelf));
                Assert.True(GameHost.Click("exitButton"));
                Assert.True(game.RunUntil(() => !GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.Equal(Player.GetResource("gold"), user.GetResourceAmount("gold"));
            }
        }

        [Fact]
        public void ASpinIsRefusedForAnUnknownBoxOrWithoutTheGemsOnTheClientOrTheServer()
        {
            using (TestGame game = new TestGame())
            {
                GachaSpinSystem spins = game.Project<GachaSpinSystem>();
                List<int> results = new List<int>();
                foreach (string spin in new[] {"PREMIUM_BOX", "NO_BOX", "BASIC_BOX", "BASIC_BOX"})
                {
                    spins.LaunchSpin(spin, prizes => results.Add(prizes.Length > 0 ? 0 : -1), results.Add);
                }
                Assert.True(game.RunUntil(() => results.Count == 4));
                Assert.Equal(new[] {604, 601, 0, 604}, results);
                Assert.Equal(0, Player.GetResource("gems"));
            }
        }

        [Fact]
        public void ADailyQuestCompletedByASpinIsClaimedFromTheQuestMenu()
        {
            using (TestGame game = new TestGame())
            {
                bool spun = false;
                game.Project<GachaSpinSystem>().LaunchSpin("BASIC_BOX", prizes => spun = true, error => { });
                Assert.True(game.RunUntil(() => spun));
                Assert.True(GameHost.Click("closeButton"));
                Assert.True(GameHost.Click("questButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_QuestMenu")));
                Assert.True(GameHost.Click("claimQuestButton"));
                Assert.True(GameHost.Click("AcceptButton"));
                Assert.True(game.RunUntil(() => (bool) Player.DynamicData["quests"]["24H-QUESTS-1"]["claimed"]));
                Assert.Equal(20, Player.GetResource("gems"));
                Assert.True(game.RunUntil(() => game.Project<UserController>().GetResourceAmount("gems") == 20));
            }
        }

        [Fact]
        public void AQuestNotCompletedOrAlreadyClaimedIsRefused()
        {
            using (TestGame game = new TestGame())
            {
                IWarehouse<QuestGroup> groups = game.Project<IWarehouse<QuestGroup>>();
                QuestsSystem quests = game.Project<QuestsSystem>();
                List<int> results = new List<int>();
                QuestGroup daily = groups.Find("24H-QUESTS");
                QuestGroup gems = groups.Find("24H-FREE-GEMS");
                quests.Claim(daily, daily.Quests["24H-QUESTS-1"], call => results.Add(0), call => results.Add(call.errorCode));
                quests.Claim(gems, gems.Quests["24H-FREE-GEMS-1"], call => results.Add(0), call => results.Add(call.errorCode));
                quests.Claim(gems, gems.Quests["24H-FREE-GEMS-1"], call => results.Add(0), call => results.Add(call.errorCode));
                Assert.True(game.RunUntil(() => results.Count == 3));
                Assert.Equal(new[] {813, 0, 814}, results);
                Assert.False(daily.Quests["24H-QUESTS-1"].IsClaimed);
                Assert.Equal(105, Player.GetResource("gems"));
            }
        }

        [Fact]
        public void AWatchedVideoClaimsFreeGemsAndAFreeGachaBox()
        {
            using (TestGame game = new TestGame())
            {
                OpenShop(game);
                UserController user = game.Project<UserController>();
                int gold = Player.GetResource("gold");
                Assert.True(GameHost.Click("freeGemsVideoButton"));
                Assert.True(game.RunUntil(() => user.GetResourceAmount("gems") == 105));
                Assert.Equal(105, Player.GetResource("gems"));
                Assert.True((bool) Player.DynamicData["quests"]["24H-FREE-GEMS-1"]["claimed"]);

                Assert.True(GameHost.Click("freeGachaVideoButton"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_GachaOpeningMenu")));
                Assert.NotEmpty(game.Find<GachaOpeningMenu>().Prizes);
                Assert.True(Player.GetResource("gold") >= gold + 300);
                Assert.Contains(game.Log, line => line.Contains("Source:gold:Gacha:Video 300"));
            }
        }

        // With the configuration's offerwall on (off as shipped; the game restarted to read it), the shop shows its offerwall widget instead of the free gems video: the widget
        // opens the offerwall (the ad network's stand-in closes it at once), the inbox is refreshed and the offerwall's reward the server holds there is offered and claimed.
        [Fact]
        public void AnOfferwallRewardInTheInboxIsClaimedFromTheShop()
        {
            using (TestGame game = new TestGame())
            {
                ((Zaltanix.Zombies.Model.Config.ConfigurationStaticModel) game.Project<zaltanix.corebase.IGameStaticModel>().GetConfiguration()).enable_offerwall = true;
                game.Restart();
                Player.DynamicData["inbox"]["messages"]["OFFERWALL-1"] = Newtonsoft.Json.Linq.JObject.Parse("{'id': 'OFFERWALL-1', 'type': 'EVENT_REWARD_OFFERWALL', 'from': 'Offerwall', 'body': {'loot': [{'type': 'NORMAL', 'json': 'gems', 'value': 40}], 'extra': {}}, 'expiration': 2051222400}");
                int gems = Player.GetResource("gems");
                OpenShop(game);
                Assert.False(GameHost.Click("freeGemsVideoButton"));
                Assert.True(GameHost.Click("offerWallGemsWidget"));
                Assert.True(game.RunUntil(() => GameHost.VisibleMenus().Contains("UI_ConfirmationPopup")));
                Assert.True(GameHost.Click("AcceptButton"));

                Assert.True(game.RunUntil(() => game.Project<UserController>().GetResourceAmount("gems") == gems + 40));
                Assert.Equal(gems + 40, Player.GetResource("gems"));
                Assert.Null(Player.DynamicData["inbox"]["messages"]["OFFERWALL-1"]);
                Assert.Contains("[GameAnalytics] resource Source:gems:Offerwall:OFFERWALL-1 40", game.Log);
            }
        }

        [Fact]
        public void FreeGemsVideosStopAfterTheDailyThree()
        {
            using (TestGame game = new TestGame())
            {
                OpenShop(game);
                for (int i = 1; i <= 3; i++)
                {
                    Assert.True(GameHost.Click("freeGemsVideoButton"));
                    Assert.True(game.RunUntil(() => Player.GetResource("gems") == 100 + 5 * i && !GameHost.VisibleMenus().Contains("UI_LoadingPopup")));
                }
                GameHost.Click("freeGemsVideoButton");
                GameHost.Frames(60);
                Assert.Equal(115, Player.GetResource("gems"));
                Assert.Equal(115, game.Project<UserController>().GetResourceAmount("gems"));
            }
        }

        [Fact]
        public void TheFreeBuilderOfferIsClaimedOnceFromTheBaseCampMenu()
        {
            using (TestGame game = new TestGame())
            {
                zaltanix.buildings.BuildingsController buildings = game.Project<zaltanix.buildings.BuildingsController>();
                int builders = buildings.CalculateMaxCapacity("builder");
                Assert.True(GameHost.Click("closeButton"));
                for (int i = 0; i < 2; i++)
                {
                    GameHost.Frames(60);
                    Assert.True(GameHost.Click("freeBuilderButton"));
                }
                Assert.True(game.RunUntil(() => buildings.CalculateMaxCapacity("builder") == builders + 1));
                Assert.True((bool) Player.User["freeBuilderClaimed"]);
                Assert.True(game.Project<Zaltanix.Zombies.Model.User.UserModel>("localplayer").freeBuilderClaimed);
                GameHost.Click("freeBuilderButton");
                GameHost.Frames(60);
                Assert.Equal(builders + 1, buildings.CalculateMaxCapacity("builder"));
            }
        }
    }
}
