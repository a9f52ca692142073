using System.Linq;
using TMPro;
using UnityEngine;
using Zaltanix.Zombies.UI;
using Zaltanix.Zombies.UI.Menus;
using Zaltanix.Zombies.UI.Widgets;

namespace Zaltanix.Zombies.Host
{
    // The rooms' menus as their prefabs hold them: the room menu with its character slots and assign widget, the edit menus.
    public static partial class Scenes
    {
        private static void ConfigureBaseLayout(SceneBuilder scene)
        {
            GameObject roomMenu = Resources.Load<GameObject>("UI_RoomMenu");
            RoomMenu menu = roomMenu.GetComponent<RoomMenu>();
            if (roomMenu.transform.Find("characterSlotsTitle") == null)
            {
                menu.characterSlotsTitles = new[] {"leaderSlotsTitle", "characterSlotsTitle"}.Select(title => scene.Child(roomMenu, title).AddComponent<TextMeshProUGUI>()).ToArray();
            }
            StackedMenu("UI_RoomMenu", UIController.EState.Edit);
            AssignCharactersRoomWidget assign = menu.assignCharactersWidget;
            DoozyUI.UIElement element = assign.GetComponent<DoozyUI.UIElement>() ?? assign.gameObject.AddComponent<DoozyUI.UIElement>();
            SceneBuilder.Set(assign, "_uiElement", element);
            Clicks.Join(element.onInAnimationsStart, assign, "OnInAnimationStart");
            Clicks.Join(element.onOutAnimationsStart, assign, "OnOutAnimationStart");
            Clicks.Join(element.onOutAnimationsFinish, assign, "OnOutAnimationFinish");
            foreach (Component specs in new Component[] {menu.GetComponentInChildren<MainImprovementWidget>(true), menu.GetComponentInChildren<RoomImprovementInfoWidget>(true)})
            {
                specs.GetComponentInChildren<Zaltanix.Core.Game.Utils.Pools.ObjectPool>(true).pooledObject = SceneBuilder.Prefab(typeof(SpecField));
            }
            ContextualRoomWidget contextual = Resources.Load<GameObject>("UI_MainMenu").GetComponentInChildren<ContextualRoomWidget>(true);
            GameObject modify = contextual.transform.Find("modifyButton")?.gameObject ?? scene.Child(contextual.gameObject, "modifyButton");
            Clicks.Join((modify.GetComponent<UnityEngine.UI.Button>() ?? modify.AddComponent<UnityEngine.UI.Button>()).onClick, contextual, "OnModifyButtonClicked");
            Zaltanix.Zombies.Utils.Data.PoolByType uiFx = scene.Get<Zaltanix.Zombies.Installers.DIFxInstaller>().uiPool;
            Zaltanix.Core.Game.Utils.Pools.ObjectPool selected = scene.Add<Zaltanix.Core.Game.Utils.Pools.ObjectPool>(scene.Child(uiFx.gameObject, "Pool SelectedCharacter"));
            selected.pooledObject = SceneBuilder.Prefab(typeof(Zaltanix.Zombies.Utils.Behaviours.Particles.OneShotParticle));
            uiFx.pools = uiFx.pools.Concat(new[] {new Zaltanix.Zombies.Utils.Data.PoolByTypeNode {Type = "SelectedCharacter", Pool = selected}}).ToArray();
            foreach (Zaltanix.Zombies.Controllers.Rooms.RoomButtonController buttons in scene.GetAll<Zaltanix.Zombies.Controllers.Rooms.RoomButtonController>().Where(c => c.Pools.Length == 0))
            {
                GameObject node = scene.Child(buttons.gameObject, "Pool RoomButtonView");
                Zaltanix.Frameworks.MVC.GenericPooledController pool = scene.Add<Zaltanix.Frameworks.MVC.GenericPooledController>(node);
                pool.Pool = scene.Pool(node, typeof(Zaltanix.Zombies.Views.Rooms.RoomButtonView));
                buttons.Pools = new[] {new Zaltanix.Frameworks.MVC.PoolByTypeNode {Type = "RoomButtonView", Pool = pool}};
            }
        }
    }
}
