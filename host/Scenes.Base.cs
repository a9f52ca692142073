using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.Zombies.Host
{
    // The base-building menus.
    public static partial class Scenes
    {
        private static readonly string[] BaseMenus = { };

        static partial void ConfigureBase(SceneBuilder scene)
        {
            foreach (string menu in new[] {"UI_NewOfferMenu", "UI_BuildMenu"})
            {
                NoSceneMainMenu(menu);
            }
            StackedMenu("UI_NewOfferMenu", UIController.EState.NewOfferMenu);
            StackedMenu("UI_BuildMenu", UIController.EState.Build);
            JoinButton<Zaltanix.Zombies.UI.Menus.Offer.NewOfferMenu>("UI_NewOfferMenu", "closeButton", "OnCloseButtonClick");
            ChildPart<Zaltanix.Zombies.UI.Menus.MainMenu>("UI_MainMenu", "leftArea");
            ChildPart<Zaltanix.Zombies.UI.Menus.MainMenu>("UI_MainMenu", "rightArea");
            ChildPart<Zaltanix.Zombies.UI.Menus.BuildMenu>("UI_BuildMenu", "_categoriesSelectorMenu");
            JoinButton<Zaltanix.Zombies.UI.Menus.MainMenu>("UI_MainMenu", "buildButton", "OnBuildButtonClicked");
            BuildMenuPrefab(scene);
            OneShotEffects(scene);
            JoinButton<Zaltanix.Zombies.UI.Menus.BuildingMenu>("UI_BuildingMenu", "SaveButton", "OnSaveChangesButtonClicked");
            JoinButton<Zaltanix.Zombies.UI.Menus.BuildingMenu>("UI_BuildingMenu", "cancelButton", "OnCancelChangesButtonClicked");
            ContextualRoomWidgetPrefab();
            ConfirmationPopupPrefab();
            JoinButton<Zaltanix.Zombies.UI.Menus.FinishRoomPopup>("UI_FinishRoomPopup", "acceptButton", "OnAcceptButtonClicked");
            JoinButton<Zaltanix.Zombies.UI.Menus.BuyResourcesPopup>("UI_BuyResourcesPopup", "buyButton/button", "OnBuyButtonClick");
            foreach (Zaltanix.Zombies.Tasks.TaskInitWarehouses warehouses in scene.GetAll<Zaltanix.Zombies.Tasks.TaskInitWarehouses>())
            {
                warehouses.Completed += task => PrintWarehouses();
            }
            foreach (Zaltanix.Zombies.Tasks.TaskCenterCamera camera in scene.GetAll<Zaltanix.Zombies.Tasks.TaskCenterCamera>())
            {
                camera.Completed += task => scene.Get<BaseCampController>().StartCoroutine(PrintBaseCamp(scene));
            }
            Zaltanix.Kernel.IMessageBusGlobalSubscriber bus = ProjectContext.Instance.Container.Resolve<Zaltanix.Kernel.IMessageBusGlobalSubscriber>();
            if (_printedBus != bus)
            {
                _printedBus = bus;
                bus.Subscribe<Zaltanix.Zombies.Systems.Rooms.Events.RoomEvent>(PrintRoomEvent);
            }
            foreach (var plane in scene.Get<BaseCampController>().ViewPrefab.GetComponentsInChildren<Zaltanix.Zombies.Utils.Input.InputPlane>(true))
            {
                SceneBuilder.Set(plane, "_camera", null);
                SceneBuilder.Set(plane, "_longClickDuration", 0.5f);
                SceneBuilder.Set(plane, "_width", 16 * scene.Get<RoomController>().SectorDimensions.x);
                SceneBuilder.Set(plane, "_height", 6 * scene.Get<RoomController>().SectorDimensions.y);
                plane.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
            }
            BaseCamera(scene);
            RoomFramesController frames = scene.Get<RoomFramesController>();
            MeshFilter frame = scene.Add<MeshFilter>(scene.Child(frames.gameObject, "Frame"));
            frames.RoomFramesByTypeList = ProjectContext.Instance.Container.Resolve<GameStaticModel>().Rooms.Select(id => new RoomFramesController.RoomFramesByType
            {
                RoomType = id, RoomFilters = new List<RoomFramesController.MeshFilterListWrapper> {new RoomFramesController.MeshFilterListWrapper {MeshFilters = new List<MeshFilter> {frame}}}
            }).ToList();
            ConfigureBaseLayout(scene);
        }

        // The base as TaskBuildCamp shows it: its sectors, rooms, exterior walls, doors and underground floor, once the camera is centred on it.
        private static System.Collections.IEnumerator PrintBaseCamp(SceneBuilder scene)
        {
            yield return new WaitWhile(() => scene.Get<Zaltanix.Zombies.Utils.CameraBoxedZoom>().IsTweening);
            BaseCamp camp = scene.Get<BaseCampController>().View.Model;
            UndergroundFloorController underground = scene.Get<UndergroundFloorController>();
            Debug.Log("Base camp: " + camp.Width + "x" + camp.Height + " sectors; rooms " + string.Join(", ", camp.Select(room => room.Id + " level " + room.Level + " at " + room.X + "," + room.Y + " (tap " + TapOn(room) + ")"))
                      + "; " + UnityEngine.Object.FindObjectsOfType<Zaltanix.Zombies.Views.Rooms.ExteriorWallView>().Length + " exterior walls; " + scene.Get<Zaltanix.Zombies.Controllers.Obstacles.DoorObstaclesController>().Count() + " doors; "
                      + underground.UndergroundTilePool.pooledElements.Count(element => element.IsUsed && element.SceneObject.activeSelf) + " underground tiles");
        }

        // The camera as the scene file sets it: looking at the base standing before it, moved within the base's width and height and zoomed between two distances.
        private static void BaseCamera(SceneBuilder scene)
        {
            Zaltanix.Zombies.Tasks.TaskSetupCamera setup = scene.Get<Zaltanix.Zombies.Tasks.TaskSetupCamera>();
            Vector2 sector = scene.Get<RoomController>().SectorDimensions;
            scene.MainCamera.transform.rotation = Quaternion.identity;
            SceneBuilder.Set(setup, "_initialPosition", new Vector3(0f, 7f, -32f));
            SceneBuilder.Set(setup, "_minZoom", -10f);
            SceneBuilder.Set(setup, "_maxZoom", -60f);
            Transform[] pivots = {(Transform) typeof(Zaltanix.Zombies.Tasks.TaskSetupCamera).GetField("_topLeftMovementPivot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(setup),
                (Transform) typeof(Zaltanix.Zombies.Tasks.TaskSetupCamera).GetField("_bottomRightMovementPivot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(setup)};
            pivots[0].position = new Vector3(-8f * sector.x, 3f * sector.y + 7f, 0f);
            pivots[1].position = new Vector3(8f * sector.x, -3f * sector.y, 0f);
        }

        // The screen point of a room's centre, for the typed input's tap.
        public static string TapOn(RoomModel room)
        {
            return TapOn(room.X + room.Width / 2f, room.Y + room.Height / 2f);
        }

        // The screen point of a point of the base's grid.
        public static string TapOn(float gridX, float gridY)
        {
            var grid = UnityEngine.Object.FindObjectOfType<BaseCampController>().View.mouseToGrid;
            Vector3 point = grid.ConvertToWorldPosition(gridX, gridY, Zaltanix.Zombies.Utils.Input.MouseToGrid.EPivotType.BottomLeft);
            Vector2 screen = grid.GetComponent<Zaltanix.Zombies.Utils.Input.InputPlane>().ConvertToScreenPosition(point);
            return Mathf.RoundToInt(screen.x) + " " + Mathf.RoundToInt(screen.y);
        }

        // The build menu as its prefab holds it: a category (with its selector button and notification) per kind of room, each showing a widget per room
        // from its own pool; a widget's button, named after its building as the game names it in the tutorial, starts the room's building mode.
        private static void BuildMenuPrefab(SceneBuilder scene)
        {
            Zaltanix.Zombies.Installers.DIUIControllerInstaller ui = scene.Get<Zaltanix.Zombies.Installers.DIUIControllerInstaller>();
            ui.buildMenuWidgetsPool = scene.Pool(ui.gameObject, typeof(Zaltanix.Zombies.UI.Widgets.BuildRoomWidget));
            GameObject widget = ui.buildMenuWidgetsPool.pooledObject;
            if (widget.GetComponent<BuildWidgetName>() == null)
            {
                Zaltanix.Zombies.UI.Widgets.BuildRoomWidget room = widget.AddComponent<BuildWidgetName>().widget = widget.GetComponent<Zaltanix.Zombies.UI.Widgets.BuildRoomWidget>();
                UnityEngine.Object.DestroyImmediate(widget.GetComponentsInChildren<Button>(true).First().gameObject);
                SceneBuilder.Set(room, "_button", room.button.gameObject.AddComponent<Button>());
                Clicks.Join(room.button.OnClick, room, "OnClick");
                ChildPart(room, "alertArea");
            }
            Zaltanix.Zombies.UI.Menus.BuildMenu menu = Resources.Load<GameObject>("UI_BuildMenu").GetComponent<Zaltanix.Zombies.UI.Menus.BuildMenu>();
            if (menu.categories.Length > 0)
            {
                return;
            }
            string[] kinds = {"Production", "Defense", "Access"};
            menu.categories = kinds.Select(kind =>
            {
                Zaltanix.Zombies.UI.Menus.Build.BuildMenuCategory category = UnityEngine.Object.Instantiate(SceneBuilder.Prefab(typeof(Zaltanix.Zombies.UI.Menus.Build.BuildMenuCategory)), menu.transform).GetComponent<Zaltanix.Zombies.UI.Menus.Build.BuildMenuCategory>();
                category.name = kind.ToLowerInvariant() + "Category";
                category.category = (RoomModel.EType) System.Enum.Parse(typeof(RoomModel.EType), kind);
                category.GetComponent<DoozyUI.UIElement>().elementName = "UI_BuildMenu_" + kind;
                JoinButton<Zaltanix.Zombies.UI.Menus.BuildMenu>("UI_BuildMenu", "categoriesSelectorMenu/" + kind.ToLowerInvariant() + "Button", "Show", category);
                JoinButton<Zaltanix.Zombies.UI.Menus.BuildMenu>("UI_BuildMenu", "categoriesSelectorMenu/" + kind.ToLowerInvariant() + "Button", "OnInAnimationStart", category);
                return category;
            }).ToArray();
            menu.categoriesNotifications = kinds.Select(kind =>
            {
                GameObject container = new GameObject(kind.ToLowerInvariant() + "Notification", typeof(RectTransform));
                container.transform.SetParent(menu.transform, false);
                return new Zaltanix.Zombies.UI.Menus.BuildMenu.CategoryInspectorNode {container = container.transform, amountLabel = container.AddComponent<TMPro.TextMeshProUGUI>()};
            }).ToArray();
            JoinButton<Zaltanix.Zombies.UI.Menus.BuildMenu>("UI_BuildMenu", "closeBuildButton", "OnCloseButtonClick");
        }

        // A part of a menu or widget that its prefab holds on a child of its own (the builder had given it the owner's own component or another field's).
        private static void ChildPart<T>(string menu, string field) where T : Component
        {
            ChildPart(Resources.Load<GameObject>(menu).GetComponentInChildren<T>(true), field);
        }

        private static Component ChildPart(Component owner, string field)
        {
            FieldInfo info = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Component current = info.GetValue(owner) as Component;
            if (current == null || current.gameObject == owner.gameObject || current.name != field.TrimStart('_'))
            {
                GameObject part = UnityEngine.Object.Instantiate(SceneBuilder.Prefab(info.FieldType), owner.transform);
                part.name = field.TrimStart('_');
                current = part.GetComponent(info.FieldType);
                info.SetValue(owner, current);
            }
            return current;
        }

        // The main menu a menu shows with is the scene's, set by the UIController: the prefab holds none.
        private static void NoSceneMainMenu(string menu)
        {
            GameObject prefab = Resources.Load<GameObject>(menu);
            Transform placeholder = prefab.transform.Find("mainMenu");
            if (placeholder != null)
            {
                UnityEngine.Object.DestroyImmediate(placeholder.gameObject);
            }
        }

        // The one-shot effects the game plays by name (OneShotFXSystem.Play): a pool of blank particle effects per name.
        private static readonly string[] OneShotNames =
        {
            "FX_BuildRoom", "FX_BonusNegative", "FX_BonusPositive", "FX_ExplosionStar", "FX_LevelUpBar", "FX_FlyingStar", "FX_BuffMusic", "FX_TouchDeploySquad", "FX_AutomaticShoot",
            "FX_BerettaShoot", "FX_RevolverShoot", "FX_ShotGunShoot", "FX_SniperShoot", "FX_SyringeShoot", "grenade_explosion", "FX_AutomaticMachineGunShoot",
            "FX_CanonMachineShoot", "FX_DestroyWarehouseMaterials", "FX_GrenadeLauncherShoot", "FX_SurpriseBox"
        };

        private static void OneShotEffects(SceneBuilder scene)
        {
            Zaltanix.Zombies.Systems.OneShotFXSystem fx = scene.Get<Zaltanix.Zombies.Systems.OneShotFXSystem>();
            GameObject effect = new GameObject("Effect");
            effect.AddComponent<ParticleSystem>();
            effect.AddComponent<Zaltanix.Zombies.Utils.Behaviours.OneShotFx>();
            EngineLoop.MakeAsset(effect);
            fx.pool = scene.Add<Zaltanix.Zombies.Utils.Data.PoolByType>(scene.Child(fx.gameObject, "pool"));
            fx.pool.pools = OneShotNames.Select(name =>
            {
                var pool = scene.Add<Zaltanix.Core.Game.Utils.Pools.ObjectPool>(scene.Child(fx.pool.gameObject, "Pool " + name));
                pool.pooledObject = effect;
                return new Zaltanix.Zombies.Utils.Data.PoolByTypeNode {Type = name, Pool = pool};
            }).ToArray();
        }

        // The main menu's contextual room widget: a price button to upgrade (or finish) with gems and one to upgrade with resources.
        private static void ContextualRoomWidgetPrefab()
        {
            ChildPart<Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget>("UI_MainMenu", "ResourcesOfferButton");
            ChildPart<Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget>("UI_MainMenu", "RoomWarningMessage");
            Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget widget = Resources.Load<GameObject>("UI_MainMenu").GetComponentInChildren<Zaltanix.Zombies.UI.Widgets.ContextualRoomWidget>(true);
            foreach (var offer in new[] {"PremiumOfferButton:OnPremiumUpdateButtonClicked", "ResourcesOfferButton:OnResourceUpdateClicked"}.Select(entry => entry.Split(':')))
            {
                JoinButton<Zaltanix.Zombies.UI.Menus.MainMenu>("UI_MainMenu", "ContextualRoomWidget/" + offer[0], offer[1], widget);
                Zaltanix.Zombies.UI.Widgets.PriceButton price = widget.transform.Find(offer[0]).GetComponent<Zaltanix.Zombies.UI.Widgets.PriceButton>();
                if (price.button.gameObject != price.gameObject)
                {
                    UnityEngine.Object.DestroyImmediate(price.button.gameObject);
                    price.button = price.GetComponent<Button>();
                }
            }
        }

        // The confirmation popup's accept and cancel buttons.
        private static void ConfirmationPopupPrefab()
        {
            Zaltanix.Zombies.UI.Menus.ConfirmationPopup popup = Resources.Load<GameObject>("UI_ConfirmationPopup").GetComponent<Zaltanix.Zombies.UI.Menus.ConfirmationPopup>();
            JoinButton<Zaltanix.Zombies.UI.Menus.ConfirmationPopup>("UI_ConfirmationPopup", "AcceptButton", "OnAcceptButtonClick");
            JoinButton<Zaltanix.Zombies.UI.Menus.ConfirmationPopup>("UI_ConfirmationPopup", "cancelButton", "OnCancelButtonClick");
            SceneBuilder.Set(popup, "_cancelButton", popup.transform.Find("cancelButton").gameObject);
        }

        // A menu that the UIController stacks over the main menu, with the state its prefab names.
        private static void StackedMenu(string menu, UIController.EState state)
        {
            Zaltanix.Zombies.UI.Menus.Menu prefab = Resources.Load<GameObject>(menu).GetComponent<Zaltanix.Zombies.UI.Menus.Menu>();
            prefab.State = state;
            SceneBuilder.Set(prefab, "_needToBeStacked", true);
        }

        // A button of a menu prefab and the menu method its onClick calls, as the prefab asset holds them (the button is made if the prefab lacks it).
        public static void JoinButton<T>(string menu, string path, string method, Component target = null) where T : Component
        {
            GameObject prefab = Resources.Load<GameObject>(menu);
            Transform button = prefab.transform.Find(path);
            if (button == null)
            {
                button = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform)).transform;
                button.SetParent(path.Contains("/") ? prefab.transform.Find(path.Substring(0, path.LastIndexOf('/'))) : prefab.transform, false);
            }
            Component owner = target ?? prefab.GetComponent<T>();
            Clicks.Join(button.GetComponent<DoozyUI.UIButton>()?.OnClick ?? (button.GetComponent<Button>() ?? button.gameObject.AddComponent<Button>()).onClick, owner, method);
        }

        private static object _printedBus;

        // A room event of the game (not the production ticks), with the room as the client and the server stand-in hold it.
        private static void PrintRoomEvent(Zaltanix.Messaging.IMessageBusEvent message)
        {
            if (message is Zaltanix.Zombies.Systems.Rooms.Events.RoomResourcesProducedEvent)
            {
                return;
            }
            RoomModel room = ((Zaltanix.Zombies.Systems.Rooms.Events.RoomEvent) message).Room;
            if (room == null)
            {
                return;
            }
            GameServer.Player player = GameHost.Server.FindPlayer(ProjectContext.Instance.Container.Resolve<GameStaticModel>().LocalUserId);
            Newtonsoft.Json.Linq.JToken building = player?.DynamicData["buildings"]?[room.Building?.Id ?? string.Empty];
            string failure = message is Zaltanix.Zombies.Systems.Rooms.Events.RoomOperationFailedEvent failed ? " " + failed.Operation + " error " + failed.ErrorCode : string.Empty;
            Debug.Log(message.GetType().Name + failure + ": " + room.Id + " (" + room.Template.id + ") level " + room.Level + (room.Building != null && room.Building.IsBuilding ? " building" : string.Empty)
                      + "; server: " + (building == null ? "no building" : "level " + building["level"] + (((int?) building["bIsBuilding"] ?? 0) != 0 ? " building until " + building["buildEndTime"] : string.Empty))
                      + ", resources " + player?.Resources.ToString(Newtonsoft.Json.Formatting.None)
                      + (message is Zaltanix.Zombies.Systems.Rooms.Events.RoomLayoutUpdatedEvent ? "; improvements " + string.Join(", ", room.Improvements.Where(i => i != null).Select(i => PrintImprovement(i, player))) : string.Empty));
        }

        private static string PrintImprovement(RoomImprovement improvement, GameServer.Player player)
        {
            Newtonsoft.Json.Linq.JToken server = player?.DynamicData["improvements"]?[improvement.Id];
            return improvement.Template.id + " at " + improvement.X + "," + improvement.Y + " (server " + server?["x"] + "," + server?["y"] + ")";
        }

        // What TaskInitWarehouses filled the warehouses with, from the shipped data and the player's state.
        private static void PrintWarehouses()
        {
            DiContainer project = ProjectContext.Instance.Container;
            Debug.Log("Warehouses: " + string.Join(", ", new[]
            {
                Count<zaltanix.buildings.Building>(project, "buildings"), Count<RoomModel>(project, "rooms"), Count<RoomImprovement>(project, "improvements"),
                Count<zaltanix.core.model.character.Character>(project, "characters"), Count<Zaltanix.Zombies.Model.Skills.Skill>(project, "skills"),
                Count<Zaltanix.Zombies.Model.Squads.Squad>(project, "squads"), Count<Zaltanix.Core.Game.Arenas.Arena>(project, "arenas"),
                Count<Zaltanix.Zombies.Model.Resources.Resource>(project, "resources")
            }));
        }

        private static string Count<T>(DiContainer container, string name)
        {
            IEnumerable<T> models = container.Resolve<IWarehouse<T>>();
            return models.Count() + " " + name;
        }
    }

    // A build menu widget's button, named after its room's building as the game names it while the tutorial runs, so typed input can pick it.
    public class BuildWidgetName : MonoBehaviour
    {
        public Zaltanix.Zombies.UI.Widgets.BuildRoomWidget widget;

        private void Update()
        {
            if (widget.RoomTemplate != null)
            {
                widget.button.name = widget.RoomTemplate.building_static_id + "Button";
            }
        }
    }
}
