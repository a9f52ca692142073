using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Zaltanix.Core.Game.Utils.Pools;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Menus.Gacha;
using Zaltanix.Zombies.UI.Widgets;
using Zaltanix.Zombies.Views.QuestsGroup;
using Zaltanix.Zombies.Views.Quests;
using Zaltanix.Zombies.Installers;
using Zaltanix.Assets.Zaltanix.Zombies.UI.Menus.BuildMenu;
using Zaltanix.Zombies.UI.Widgets.Gacha;
using Zaltanix.Zombies.Views.Gacha;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Particles;
using UnityEngine;
using UnityEngine.UI;
using PoolByType = Zaltanix.Zombies.Utils.Data.PoolByType;
using PoolNode = Zaltanix.Zombies.Utils.Data.PoolByTypeNode;

namespace Zaltanix.Zombies.Host
{
    // The shop, offers, gacha, quests, inbox and ranking menus: the states and buttons their prefabs hold.
    public static partial class Scenes
    {
        private static void ConfigureShop(SceneBuilder scene)
        {
            StackedMenu("UI_NewOfferMenu", UIController.EState.NewOfferMenu);
            OwnParts(Menu("UI_NewOfferMenu").GetComponent<Menu>());
            StackedMenu("UI_ShopMenu", UIController.EState.Shop);
            OnClick(Menu("UI_NewOfferMenu"), "payButton", "OnBuyCallback");
            OnClick(Menu("UI_NewOfferMenu"), "closeButton", "OnCloseButtonClick");
            OnClick(Menu("UI_MainMenu"), "shopButton", "OnShopMenuButtonClicked");
            OnClick(Menu("UI_MainMenu"), "welcomeSaleButton", "OnClicked");
            OnClick(Menu("UI_ConfirmationPopup"), "AcceptButton", "OnAcceptButtonClick");
            OnClick(Menu("UI_ConfirmationPopup"), "cancelButton", "OnCancelButtonClick");
            AddEffects(scene, scene.Get<OneShotFXSystem>().pool, ResourceEffects);
            GachaOpening(Menu("UI_GachaOpeningMenu"));
            Shop(scene, Menu("UI_ShopMenu"));
            Quests();
            FreeBuilderOffer(Menu("UI_BaseCampMenu"));
            OnClick(Menu("UI_HordeEventOfferMenu"), "priceButton/button", "OnBuyButtonCallback", "buyBonusBoxButton");
        }

        // The base camp menu's free builder offer, claimable an hour after the tutorial, its background button claiming it.
        private static void FreeBuilderOffer(GameObject prefab)
        {
            BaseCampMenu menu = prefab.GetComponent<BaseCampMenu>();
            List<BaseCampMenuOfferWidget> offers = (List<BaseCampMenuOfferWidget>) Field(menu, "_offerWidgets");
            if (offers.Count > 0)
            {
                return;
            }
            BaseCampMenuOfferWidget offer = Part<BaseCampMenuOfferWidget>(prefab, "freeBuilderOffer");
            offer.gameObject.AddComponent<LayoutElement>();
            SceneBuilder.Set(offer, "_type", BaseCampMenuOfferWidget.EType.FREE_BUILDER);
            SceneBuilder.Set(offer, "_offerDelay", 3600);
            offers.Add(offer);
            OnClick(prefab, "freeBuilderOffer/backgroundImage", "OnClick", "freeBuilderButton");
        }

        // The daily quests menu (its group set in the prefab) and the quest views its controller pools, with their claim button.
        private static void Quests()
        {
            SceneBuilder.Set(Menu("UI_QuestMenu").GetComponent<QuestGroupMenu>(), "id", "24H-QUESTS");
            OnClick(Menu("UI_MainMenu"), "questButton", "OnQuestMenuButtonClicked");
            OnClick(Menu("UI_MainMenu"), "rankingButton", "OnRankingMenuClicked");
            OnClick(Menu("UI_QuestMenu"), "closeButton", "OnCloseButtonClick");
            GameObject view = SceneBuilder.Prefab(typeof(QuestView));
            foreach (System.Type part in new[] {typeof(LayoutElement), typeof(CanvasGroup)})
            {
                if (view.GetComponent(part) == null)
                {
                    view.AddComponent(part);
                }
            }
            OnClick(view, "claimButton", "OnClaimButtonClicked", "claimQuestButton");
        }

        // The animated parts of a menu (its RectTransform fields) as children of their own, not the menu's own transform.
        private static void OwnParts(Component menu)
        {
            foreach (FieldInfo field in menu.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(RectTransform)))
            {
                if ((RectTransform) field.GetValue(menu) == menu.transform)
                {
                    RectTransform part = new GameObject(field.Name.TrimStart('_'), typeof(RectTransform)).GetComponent<RectTransform>();
                    part.SetParent(menu.transform, false);
                    field.SetValue(menu, part);
                }
            }
        }

        private static GameObject Menu(string name)
        {
            return Resources.Load<GameObject>(name);
        }

        // The shop's prefab and the pools of its widgets, each widget's price button calling it as the prefabs do.
        private static void Shop(SceneBuilder scene, GameObject prefab)
        {
            DIUIControllerInstaller installer = scene.Get<DIUIControllerInstaller>();
            installer.shopGroupPool = scene.Pool(installer.gameObject, typeof(ShopGroup));
            installer.shopInAppItemWidgetsPool = scene.Pool(installer.gameObject, typeof(ShopInAppItemWidget));
            installer.shopInGameItemWidgetsPool = scene.Pool(installer.gameObject, typeof(ShopInGameItemWidget));
            installer.gachaShopItemWidgetsPool = scene.Pool(installer.gameObject, typeof(StoreGachaItemWidget));
            installer.characterShopItemWidgetsPool = scene.Pool(installer.gameObject, typeof(ShopCharacterItem));
            ShopMenu menu = prefab.GetComponent<ShopMenu>();
            if (menu.cachedWidgets.Length > 0 && menu.cachedWidgets[0] is ShopInGameFillStorageWidget)
            {
                return;
            }
            ShopInGameFillStorageWidget fill = Part<ShopInGameFillStorageWidget>(prefab, "fillMaterials");
            fill.resource = "materials";
            fill.fillMode = ShopInGameFillStorageWidget.EFillMode.Full;
            fill.fillAmount = 1f;
            menu.cachedWidgets = new Widget[] {fill};
            Object.DestroyImmediate(menu.widgetsParent.gameObject, true);
            menu.widgetsParent = new GameObject("widgetsParent", typeof(RectTransform)).transform;
            menu.widgetsParent.SetParent(prefab.transform, false);
            OnClick(prefab, "fillMaterials", "OnClicked");
            OnClick(prefab, "smallGachaItem/buyBoxButton", "OnPriceButtonClicked");
            OnClick(prefab, "smallInAppItem/priceButton/button", "OnPriceButtonClick", "buyGemsButton");
            OnClick(prefab, "freeGemsItem/videoButton", "OnVideoButtonClick", "freeGemsVideoButton");
            OnClick(prefab, "freeGachaItem/videoButton", "OnVideoButtonClick", "freeGachaVideoButton");
            OnClick(prefab, "offerWallGemsWidget", "OnOfferwallButtonClicked");
            SceneBuilder.Set(menu, "_normalFreeGemsWidget", prefab.transform.Find("freeGemsItem").gameObject);
            OnClick(SceneBuilder.Prefab(typeof(ShopInAppItemWidget)), "priceButton/button", "OnPriceButtonClick", "buyGemsButton");
            OnClick(SceneBuilder.Prefab(typeof(ShopInGameItemWidget)), "priceButton/button", "OnPriceButtonClick", "buyItemButton");
            OnClick(SceneBuilder.Prefab(typeof(ShopCharacterItem)), "priceButton/button", "OnPriceButtonClick", "buyFragmentsButton");
            OnClick(SceneBuilder.Prefab(typeof(StoreGachaItemWidget)), "buyBoxButton", "OnPriceButtonClicked");
        }

        // A part of a prefab made as its own wired prefab of that component, copied under it.
        private static T Part<T>(GameObject prefab, string name) where T : Component
        {
            T part = Object.Instantiate(SceneBuilder.Prefab(typeof(T)).GetComponent<T>(), prefab.transform);
            part.name = name;
            return part;
        }

        private static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        // The gacha opening menu's prefab: a prize widget pool per prize type, the prize slots, a box per spin texture, the rarity effects.
        private static void GachaOpening(GameObject prefab)
        {
            PooledByTypeController widgets = prefab.GetComponent<PooledByTypeController>();
            if (widgets.Pools.Length > 0)
            {
                return;
            }
            widgets.Pools = new[] {typeof(ResourceGachaPrizeWidget), typeof(ItemGachaPrizeWidget), typeof(CharacterGachaPrizeWidget), typeof(ItemFragmentGachaPrizeWidget)}.Select(type =>
            {
                GenericPooledController pool = new GameObject(type.Name, typeof(RectTransform)).AddComponent<GenericPooledController>();
                pool.transform.SetParent(prefab.transform, false);
                pool.Pool = PrefabPool(pool.gameObject, SceneBuilder.Prefab(type, new[] {"Animator"}));
                return new Zaltanix.Frameworks.MVC.PoolByTypeNode {Type = type.Name.Replace("GachaPrizeWidget", string.Empty), Pool = pool};
            }).ToArray();
            GachaOpeningMenu menu = prefab.GetComponent<GachaOpeningMenu>();
            SceneBuilder.Set(menu, "_prizesContainers", Enumerable.Range(1, 10).Select(i => new GameObject("prize" + i, typeof(RectTransform)).transform).ToArray());
            foreach (Transform container in (Transform[]) typeof(GachaOpeningMenu).GetField("_prizesContainers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu))
            {
                container.SetParent(prefab.transform, false);
            }
            PoolByType boxes = prefab.GetComponentsInChildren<PoolByType>(true).First(p => p.name == "boxPool");
            boxes.pools = Spins().Select(box => new PoolNode {Type = box, Pool = PrefabPool(boxes.gameObject, SceneBuilder.Prefab(typeof(GachaBoxView), new[] {"Animator"}))}).ToArray();
            PoolByType effects = new GameObject("fxPool").AddComponent<PoolByType>();
            effects.transform.SetParent(prefab.transform, false);
            SceneBuilder.Set(menu, "_fxPool", effects);
            GameObject effect = SceneBuilder.Prefab(typeof(ParticleSystem));
            effects.pools = new[] {"ShowElement"}.Concat(System.Enum.GetNames(typeof(ERarity)).SelectMany(rarity => new[] {rarity + "Idle", rarity + "Reveal"}))
                .Select(key => new PoolNode {Type = key, Pool = PrefabPool(effects.gameObject, effect)}).ToArray();
        }

        // The boxes the menus show by name: the last part of each spin's texture path.
        private static IEnumerable<string> Spins()
        {
            return ((JObject) ScenePools.Data["spins"]).Properties().Select(p => ((string) p.Value["texture"]).Split('/').Last()).Distinct();
        }

        private static ObjectPool PrefabPool(GameObject parent, GameObject pooled)
        {
            ObjectPool pool = new GameObject("Pool " + pooled.name).AddComponent<ObjectPool>();
            pool.transform.SetParent(parent.transform, false);
            pool.pooledObject = pooled;
            return pool;
        }

        // The effects a reward shows flying to the resource bar (ResourcesController.ShowCollectFX and its kin).
        private static readonly string[] ResourceEffects =
        {
            "FX_ExplosionMaterialsUI", "FX_ExplosionSuppliesUI", "FX_ExplosionChickenUI", "FX_ExplosionPremiumUI", "FX_FlyingMaterials", "FX_FlyingSupplies",
            "FX_FlyingChicken", "FX_FlyingPremium", "FX_CollectedMaterials", "FX_CollectedSupplies", "FX_CollectedChicken", "FX_CollectedPremium"
        };

        private static void AddEffects(SceneBuilder scene, PoolByType pools, string[] keys)
        {
            pools.pools = pools.pools.Concat(keys.Where(key => pools.pools.All(node => node.Type != key)).Select(key =>
            {
                ObjectPool pool = scene.Pool(pools.gameObject, null);
                pool.pooledObject = SceneBuilder.Prefab(key.StartsWith("FX_Flying") ? typeof(TravelParticle) : typeof(OneShotFx), new[] {"ParticleSystem"});
                return new PoolNode {Type = key, Pool = pool};
            })).ToArray();
        }

        // A button of a prefab (found by its path, else made under its parent there) whose onClick calls a method of
        // the nearest component up from the button that has it, else of the prefab's first, as the prefab's persistent listener does;
        // a serialized field of that component named after the button is set to it.
        private static GameObject OnClick(GameObject prefab, string path, string method, string name = null)
        {
            string renamed = name == null ? path : path.Substring(0, path.LastIndexOf('/') + 1) + name;
            Transform found = prefab.transform.Find(path) ?? prefab.transform.Find(renamed);
            GameObject button = found != null ? found.gameObject : new GameObject(path, typeof(RectTransform));
            if (found == null)
            {
                button.transform.SetParent(path.Contains("/") ? prefab.transform.Find(path.Substring(0, path.LastIndexOf('/'))) ?? prefab.transform : prefab.transform, false);
            }
            Component target = button.GetComponentsInParent<MonoBehaviour>(true).Concat(prefab.GetComponentsInChildren<MonoBehaviour>(true)).First(c => c.GetType().GetMethod(method, new System.Type[0]) != null);
            FieldInfo field = target.GetType().GetField("_" + path.Substring(path.LastIndexOf('/') + 1), BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null && typeof(Component).IsAssignableFrom(field.FieldType))
            {
                field.SetValue(target, button.GetComponent(field.FieldType) ?? button.AddComponent(field.FieldType));
            }
            else if (field != null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(target, button);
            }
            button.name = renamed.Split('/').Last();
            Clicks.Join((button.GetComponent<Button>() ?? button.AddComponent<Button>()).onClick, target, method);
            return button;
        }
    }
}
