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
            MenuButton("UI_MainMenu", "_editButton", "OnEditModeButtonClicked");
            JoinButton<EditMenu>("UI_EditMenu", "saveButton", "OnSaveChangesButtonClicked");
            JoinButton<EditMenu>("UI_EditMenu", "cancelButton", "OnCancelChangesButtonClicked");
            GameObject edit = roomMenu.transform.Find("EditButton")?.gameObject ?? scene.Child(roomMenu, "EditButton");
            Clicks.Join((edit.GetComponent<UnityEngine.UI.Button>() ?? edit.AddComponent<UnityEngine.UI.Button>()).onClick, menu.improvementsWidget, "OnRoomEditButtonClick");
            menu.EditButton = edit;
            JoinButton<EditImprovementsMenu>("UI_EditImprovementsMenu", "saveButton", "OnSaveChangesButtonClicked");
            JoinButton<EditImprovementsMenu>("UI_EditImprovementsMenu", "cancelButton", "OnCancelChangesButtonClicked");
            RoomImprovementGrids(scene);
            if (Resources.Load<GameObject>("UI_EditMenu").GetComponent<EditedBaseCamp>() == null)
            {
                Resources.Load<GameObject>("UI_EditMenu").AddComponent<EditedBaseCamp>();
            }
            GameObject editImprovements = Resources.Load<GameObject>("UI_EditImprovementsMenu");
            if (editImprovements.GetComponent<ImprovementTaps>() == null)
            {
                editImprovements.AddComponent<ImprovementTaps>();
            }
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

        // Each room prefab's improvement grid, shown only while its improvements are edited: two cells per sector each way, on an input plane over the room standing upright like the base's.
        private static void RoomImprovementGrids(SceneBuilder scene)
        {
            Zaltanix.Game.GameStaticModel data = Zenject.ProjectContext.Instance.Container.Resolve<Zaltanix.Game.GameStaticModel>();
            Zaltanix.Zombies.Controllers.Rooms.RoomController rooms = scene.Get<Zaltanix.Zombies.Controllers.Rooms.RoomController>();
            foreach (Zaltanix.Frameworks.MVC.PoolByTypeNode node in rooms.Pools)
            {
                zaltanix.buildings.BuildingStaticModel building = data.GetBuilding(data.GetRoom(node.Type)?.building_static_id ?? string.Empty);
                Zaltanix.Zombies.Views.Rooms.RoomView view = node.Pool.Pool.pooledObject.GetComponent<Zaltanix.Zombies.Views.Rooms.RoomView>();
                if (building == null || view == null || view.mouseToGrid == null)
                {
                    continue;
                }
                view.mouseToGrid.gameObject.SetActive(false);
                view.mouseToGrid.transform.localPosition = new Vector3((building.width - 1) * rooms.SectorDimensions.x / 2f, (building.height - 1) * rooms.SectorDimensions.y / 2f, 0f);
                view.mouseToGrid.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
                SceneBuilder.Set(view.mouseToGrid, "_columns", building.width * 2);
                SceneBuilder.Set(view.mouseToGrid, "_rows", building.height * 2);
                SceneBuilder.Set(view.inputPlane, "_camera", null);
                SceneBuilder.Set(view.inputPlane, "_longClickDuration", 0.5f);
                SceneBuilder.Set(view.inputPlane, "_width", building.width * rooms.SectorDimensions.x);
                SceneBuilder.Set(view.inputPlane, "_height", building.height * rooms.SectorDimensions.y);
            }
        }
    }

    // The room's improvement grid once the edit menu has focused the camera on it: where each improvement stands and the screen points of its cells, for the typed input's tap and drag.
    public class ImprovementTaps : MonoBehaviour
    {
        private void OnEnable()
        {
            StartCoroutine(Print());
        }

        private System.Collections.IEnumerator Print()
        {
            yield return new WaitForSeconds(0.1f);
            yield return new WaitWhile(() => FindObjectOfType<Zaltanix.Zombies.Utils.CameraBoxedZoom>().IsTweening);
            Zaltanix.Zombies.Model.Rooms.RoomModel room = GetComponent<EditImprovementsMenu>().RoomToShow;
            Zaltanix.Zombies.Views.Rooms.RoomView view = FindObjectOfType<Zaltanix.Zombies.Controllers.Rooms.RoomController>().FindView(room);
            Debug.Log("Room improvements: " + room.Id + " " + string.Join(", ", room.Improvements.Where(i => i != null).Select(i => i.Template.id + " at " + i.X + "," + i.Y))
                      + "; cell columns tap x " + string.Join(" ", Enumerable.Range(0, view.mouseToGrid.Columns).Select(x => TapOnCell(view, x, 0).x))
                      + ", rows tap y " + string.Join(" ", Enumerable.Range(0, view.mouseToGrid.Rows).Select(y => TapOnCell(view, 0, y).y)));
        }

        // The screen point of a cell of a room's improvement grid.
        public static Vector2Int TapOnCell(Zaltanix.Zombies.Views.Rooms.RoomView view, int x, int y)
        {
            Vector2 screen = view.inputPlane.ConvertToScreenPosition(view.mouseToGrid.ConvertToWorldPosition(x + 0.5f, y + 0.5f, Zaltanix.Zombies.Utils.Input.MouseToGrid.EPivotType.BottomLeft));
            return new Vector2Int(Mathf.RoundToInt(screen.x), Mathf.RoundToInt(screen.y));
        }
    }

    // The rooms where the edit mode leaves them (saved or cancelled), with the screen point of each room's centre.
    public class EditedBaseCamp : MonoBehaviour
    {
        private void OnDisable()
        {
            Zaltanix.Zombies.Controllers.BaseCamps.BaseCampController controller = FindObjectOfType<Zaltanix.Zombies.Controllers.BaseCamps.BaseCampController>();
            if (controller != null && controller.View != null && controller.View.Model != null)
            {
                Debug.Log("Base camp edited: " + string.Join(", ", controller.View.Model.Where(room => !(room is Zaltanix.Zombies.Model.Rooms.ExteriorWall)).Select(room => room.Id + " at " + room.X + "," + room.Y + " (tap " + Scenes.TapOn(room) + ")")));
            }
        }
    }
}
