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
            MenuState("UI_NewOfferMenu", UIController.EState.NewOfferMenu);
            OnClick("UI_NewOfferMenu", "payButton", "OnBuyCallback");
            OnClick("UI_NewOfferMenu", "closeButton", "OnCloseButtonClick");
            AddEffects(scene, scene.Get<OneShotFXSystem>().pool, ResourceEffects);
            GachaOpening(Resources.Load<GameObject>("UI_GachaOpeningMenu"));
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

        // The state a menu's prefab sets, stacked so that its close button goes back.
        private static void MenuState(string menu, UIController.EState state)
        {
            Menu component = Resources.Load<GameObject>(menu).GetComponent<Menu>();
            component.State = state;
            SceneBuilder.Set(component, "_needToBeStacked", true);
        }

        // A button of a prefab (found by its path, else made under the prefab's root) whose onClick calls a method of
        // the first component of the prefab that has it, as the prefab's persistent listener does; a serialized field
        // of that component named after the button is set to it.
        private static GameObject OnClick(string prefabName, string path, string method)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            Transform found = prefab.transform.Find(path);
            GameObject button = found != null ? found.gameObject : new GameObject(path, typeof(RectTransform));
            button.transform.SetParent(prefab.transform, false);
            Component target = prefab.GetComponentsInChildren<MonoBehaviour>(true).First(c => c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, new System.Type[0], null) != null);
            FieldInfo field = target.GetType().GetField("_" + path, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null && typeof(Component).IsAssignableFrom(field.FieldType))
            {
                field.SetValue(target, button.GetComponent(field.FieldType) ?? button.AddComponent(field.FieldType));
            }
            else if (field != null && field.FieldType == typeof(GameObject))
            {
                field.SetValue(target, button);
            }
            ButtonCall call = button.GetComponent<ButtonCall>() ?? button.AddComponent<ButtonCall>();
            call.target = target;
            call.method = method;
            if (button.GetComponent<Button>() == null)
            {
                button.AddComponent<Button>();
            }
            return button;
        }
    }

    // A persistent onClick listener of a prefab's button (cloned with the prefab, its target mapped to the clone).
    public class ButtonCall : MonoBehaviour
    {
        public Component target;
        public string method;

        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => target.GetType().GetMethod(method, new System.Type[0]).Invoke(target, null));
        }
    }
}
