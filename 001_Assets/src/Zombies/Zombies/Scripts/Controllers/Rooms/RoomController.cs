/*
 * Manages room views kept in one pool per room template id. It shows, finds and frees them by
 * template id and room Id, tracks the single highlighted room, and prepares a view for moving by
 * freeing its improvement views. It also builds test templates and dynamic models, asks the
 * buildings controller whether a room's next level is allowed and affordable, stores the current
 * time, and forwards faction checks to the factions system.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Controllers.Rooms
{
    public class RoomController : PooledByTypeController
    {
        [Inject] protected Sectors.SectorController SectorController;
        [Inject] public DoorObstaclesController DoorObstaclesController;
        [Inject] protected zaltanix.buildings.BuildingsController _buildingsController;
        [Inject] protected GameStaticModel _gameStaticModel;
        [Inject] protected IWarehouse<RoomImprovement> _roomImprovementsWarehouse;
        [Inject] RoomImprovementsController _roomImprovementController;
        [Inject(Id = "player")]
        Faction _playerFaction;

        public int time;

        [Header("Parameters")]
        public Vector2 SectorDimensions;
        public float ColliderZOffset;

        /// <summary>
        /// Last view switched on by Highlight; every Highlight call switches it off before doing
        /// anything else.
        /// </summary>
        private RoomView _highligtedRoom;
        private int _placeholderCount;
        [Inject] private FactionsSystem _factionsSystem;

        //////////////////////////////////////////////////////////////////////////
        /// HIGHLIGHTS
        //////////////////////////////////////////////////////////////////////////

        public void Highlight(string id, bool toggle)
        {
            if (_highligtedRoom != null)
            {
                _highligtedRoom.ToggleHighlight(false);
            }

            RoomView roomView = null;

            // Searches every type pool for a view whose model Id matches, stops at the first, and
            // hands its model to the other overload. If nothing matches, the old highlight is
            // still switched off.
            foreach (PoolByTypeNode poolNode in Pools)
            {
                roomView = poolNode.Pool.Find<RoomModel, RoomView>(viewModel => viewModel.Id == id);

                if (roomView != null)
                {
                    break;
                }
            }

            if (roomView != null)
            {
                Highlight(roomView.Model, toggle);
            }
        }

        /// <summary>
        /// A null room only switches off the previous highlight. Switching a view off also forgets
        /// it, so the field holds a room only while it is lit.
        /// </summary>
        public void Highlight(RoomModel room, bool toggle)
        {
            if (_highligtedRoom != null)
            {
                _highligtedRoom.ToggleHighlight(false);
            }

            if (room == null)
            {
                return;
            }

            RoomView view = FindView(room);

            if (view != null)
            {
                view.ToggleHighlight(toggle);

                _highligtedRoom = toggle ? view : null;
            }
        }

        /// <summary>
        /// Switches the light off but keeps the reference, so the next Highlight call switches it
        /// off again.
        /// </summary>
        public void DisableHighlight()
        {
            if (_highligtedRoom != null)
                _highligtedRoom.ToggleHighlight(false);
        }

        //////////////////////////////////////////////////////////////////////////
        /// VIEWS INTERACTION
        ///////////////////////////////////////////////////////////////////////////

        public RoomView Show(RoomModel room, Transform parent)
        {
            // The pool is chosen by the room's template id; when no view comes back, the error is
            // logged and null returned. The view is renamed to the room Id, which keeps rooms of
            // one template apart in the scene.
            IUpdatableView updatableView = base.Show(room.Template.id, room);

            if (updatableView is null)
            {
                Debug.LogError("Unable to find a view for room " + room.Template.id);
                return null;
            }

            updatableView.GameObject.transform.SetParent(parent);
            updatableView.GameObject.name = room.Id;

            return updatableView as RoomView;
        }

        /// <summary>
        /// Looks up the template's pool, then the view whose model Id equals the room's; returns
        /// null if either is missing.
        /// </summary>
        public RoomView FindView(RoomModel room)
        {
            GenericPooledController pool = FindPool(room.Template.id);

            if (pool != null)
            {
                return pool.Find<RoomModel, RoomView>(viewModel => viewModel.Id == room.Id);
            }

            return null;
        }

        /// <summary>
        /// Returns true only when both the pool and the view were found and the view was freed.
        /// </summary>
        public bool FreeView(RoomModel room)
        {
            GenericPooledController pool = FindPool(room.Template.id);

            if (pool == null)
            {
                return false;
            }

            RoomView view = pool.Find<RoomModel, RoomView>(viewModel => viewModel.Id == room.Id);

            if (view == null)
            {
                return false;
            }

            pool.FreeView(view);

            return true;
        }

        /// <summary>
        /// Makes the room view movable and returns each of its improvement views to the
        /// improvements controller.
        /// </summary>
        public void SetViewAsEditable(RoomView view)
        {
            view.MakeMovable();

            foreach (RoomImprovementView roomImp in view.RoomImprovementViews)
            {
                _roomImprovementController.FreeView(roomImp);
            }
        }

        /// <summary>
        /// Builds a template id from its parts: id "a", type "lab", width 2 and height 3 give
        /// "a_test_room_lab_2_3". The same five improvement ids are used every time.
        /// </summary>
        public RoomStaticModel CreateRoomTemplate(string id, string type, int width, int height)
        {
            var room = new RoomStaticModel()
            {
                id = id + "_test_room_" + type + "_" + width + "_" + height,
                improvements = new[] { "improv_01", "improv_02", "improv_03", "improv_04", "improv_05" },
            };

            return room;
        }

        /// <summary>
        /// The id gets the "_dm_test_room" suffix, and the room is placed at 0, 0.
        /// </summary>
        public RoomDynamicModel CreateRoomDynamicModel(string id, int productionLevel, int defenseLevel)
        {
            var room = new RoomDynamicModel
            {
                id = id + "_dm_test_room",
                x = 0,
                y = 0,
            };

            return room;
        }

        //////////////////////////////////////////////////////////////////////////
        /// UPGRADE HOOKS
        //////////////////////////////////////////////////////////////////////////

        public bool CanBeUpgraded(RoomModel room)
        {
            // Both checks use the next level: a level 2 room is tested for level 3 against the
            // building template's level and resource requirements, and both must pass.
            bool hasLevelRequirement = _buildingsController.CanBeBuiltByLevel(room.Building.Template.id, room.Level + 1);
            bool hasResources = _buildingsController.CanBeBuiltByResources(room.Building.Template.id, room.Level + 1);

            return hasLevelRequirement && hasResources;
        }

        //////////////////////////////////////////////////////////////////////////
        /// TIME
        //////////////////////////////////////////////////////////////////////////

        public virtual void UpdateTime(int time)
        {
            // Being virtual, this may be overridden; this version only stores the value in the
            // public field.
            this.time = time;
        }

        //////////////////////////////////////////////////////////////////////////
        /// FACTION
        //////////////////////////////////////////////////////////////////////////

        public bool IsFriend(RoomModel model, IFactionRelated other)
        {
            // These three faction checks pass the room and the other party straight to the
            // factions system.
            return _factionsSystem.IsFriend(model, other);
        }

        public bool IsNeutral(RoomModel model, IFactionRelated other)
        {
            return _factionsSystem.IsNeutral(model, other);
        }

        public bool IsEnemy(RoomModel model, IFactionRelated other)
        {
            return _factionsSystem.IsEnemy(model, other);
        }
    }
}
