/*
 * Displays one base-camp room from a RoomModel and keeps its child objects in step with that
 * model. Show builds a Width×Height grid of sector views and turns on the layout objects for the
 * room's level. It also sizes the collider and highlight mesh, shows the improvement views, and
 * caches the child hoverable, selectable, validable and clickable components. The highlight,
 * select, validity and click methods work by fanning out over those cached arrays, so they do
 * nothing useful until Show has run. The rest of the class switches between movable and static
 * states, fades fog of war through one shared material instance, shows build and info overlays,
 * and collects or hides the room's characters and improvements. Clean hands every sector and
 * improvement view back to its controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Assets.Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Game;
using Zaltanix.Zombies.Controllers.Battle;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Characters;
using Zaltanix.Zombies.Controllers.Obstacles;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Controllers.Rooms.Sectors;
using Zaltanix.Zombies.Lightmaping;
using Zaltanix.Zombies.Model.Characters;
using Zaltanix.Zombies.Model.Combat;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Model.Skills.Actions;
using Zaltanix.Zombies.Systems;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Utils.Behaviours;
using Zaltanix.Zombies.Utils.Behaviours.Rooms;
using Zaltanix.Zombies.Utils.Input;
using Zaltanix.Zombies.Views.Characters;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Sectors;
using zaltanix.coreserver.controllers;
using zaltanix.corebase.user;
using HighlightingSystem;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms
{
	/// <summary>
	/// Show reads both of these components with GetComponent and uses them without a null check, so
	/// the attributes make sure they exist on the same GameObject.
	/// </summary>
	[RequireComponent(typeof(MovableStatic))]
	[RequireComponent(typeof(SnappedDragOverGrid))]
	public class RoomView : View<RoomModel>, ISelectable, IStateValidable
	{
        [Header("Parameters")]
        [Range(0, 120)] public float productionUpdateTime;

		[Header("References")]

		public BoxCollider RoomCollider;
		/// <summary>
		/// Show moves and scales this object to match RoomCollider, so the highlight covers the
		/// same box as the click area.
		/// </summary>
		public GameObject HighlightMeshObject;
		/// <summary>
		/// This is the room's own improvement grid, separate from the base camp grid. Improvement
		/// X/Y cells are converted to world positions through it, and
		/// Enable/DisableImprovementsGrid switch it on and off.
		/// </summary>
		public MouseToGrid mouseToGrid;
		public InputPlane inputPlane;

		public RoomObstaclesLogic RoomObstacleLogic;

		[Header("Fog Of War")]
		public Material fogOfWarMaterial;
		public Material fogOfWarTransitionMaterial;
		public Material roomMaterial;
		/// <summary>
		/// Both fog methods fill this again before each fade, so renderers added since the last
		/// fade are included.
		/// </summary>
		Renderer[] _rendererList;

		/// <summary>
		/// This flag is set as soon as a fade starts, not when the fade finishes.
		/// </summary>
		public bool IsFogOfWarEnabled { get; private set; }

		/// <summary>
		/// The fade length is in seconds. A value of 0 skips the interpolation loop and jumps
		/// straight to the target material.
		/// </summary>
		public float fadeDuration = 1f;

		[Header("Level Layouts")]
		public List<GameObject> ProductionLevelLayouts;
		public List<GameObject> DefenseLevelLayouts;

		[Header("Gizmos (Only Debug)")]
		[SerializeField] private int _width;
		[SerializeField] private int _height;
		[SerializeField] private float _cellWidth;
		[SerializeField] private float _cellHeight;

        [Inject] protected DoorObstaclesController DoorObstaclesController;
        [Inject] protected SectorController         SectorController;
        [Inject] protected BaseCampController       baseCampController;
        [Inject] protected CharactersController     _characterController;
        [Inject] private   GameStaticModel          _gameStaticModel;
        [Inject] private   ServerTimeController     _serverTime;
        [Inject] private   UserController           _userController;
        [Inject] protected RoomController           roomController;
        [Inject] protected RoomSystem               roomSystem;
        [Inject] private   AudioSystem              _audioSystem;
        
        /// <summary>
        /// Ownership checks compare this faction with Model.Faction, which decides remote build
        /// finishing and improvement visibility.
        /// </summary>
        [Inject(Id = "player")]
        private Faction _playerFaction;
        [Inject] private RoomBuildingInfoController _buildingInfoController;
        [Inject] private RoomImprovementsController _roomImprovementsController;
        [Inject] private BattleController           _battleController;
        [Inject] private RoomSystem                 _roomSystem;

        private RoomBuildingInfoView _buildingInfoView;
        private RoomFramesLogic      _roomFramesLogic;

        /// <summary>
        /// ShowImprovements creates this list, ShowImprovement and CreateImprovementView append to
        /// it, and Clean and ShowImprovements free its entries back to the controller.
        /// </summary>
        public List<RoomImprovementView> RoomImprovementViews { get; private set; }
        /// <summary>
        /// This optional component is fetched in Show. Every use checks it for null first.
        /// </summary>
        public ResourcesProduction ResourceProduction { get; private set; }
        

        /// <summary>
        /// Entries are indexed [x, y] in sector cells, with the same bounds as Model.Width and
        /// Model.Height.
        /// </summary>
        private SectorView[,]               _sectorsViews;
        private MovableStatic               _movable;
        private SnappedDragOverGrid         _snappedDrag;
        private PrefabLightmapData          _lightmapping;
        /// <summary>
        /// These arrays come from GetComponentsInChildren, which includes components on this
        /// GameObject. RoomView itself is an ISelectable and an IStateValidable, so it appears in
        /// two of these arrays, and several loops skip it to avoid calling back into themselves.
        /// </summary>
        private IHoverable[]                _hoverables;
        private ISelectable[]               _selectables;
        private IStateValidable[]           _validables;
        private IClickable[]                _clickables;
        
        /// <summary>
        /// This holds the running fade so it can be stopped before another fade starts writing to
        /// the same material.
        /// </summary>
        private Coroutine FogOfWarCoroutine;

        // SKILLS
        [Inject] private OneShotFXSystem               _oneShotFxSystem;
        [Inject] private RoomInfoOverlayController _infoOverlayController;
        /// <summary>
        /// This is non-null only while the overlay is shown, and HideInfoOverlay uses it to decide
        /// whether to free the overlay.
        /// </summary>
        private                   RoomInfoOverlayView           _infoOverlayView;
        
		protected override void Show(RoomModel model)
		{
            _movable                   = gameObject.GetComponent<MovableStatic>();
            _snappedDrag               = gameObject.GetComponent<SnappedDragOverGrid>();
            _roomFramesLogic           = gameObject.GetComponent<RoomFramesLogic>();
            _lightmapping              = gameObject.GetComponentInChildren<PrefabLightmapData>();

            // Dragging stays off until MakeMovable turns it on.
            _snappedDrag.enabled = false;
            IsFogOfWarEnabled    = false;
            ResourceProduction   = GetComponent<ResourcesProduction>();

            // The drag helper snaps to the base camp grid using the room footprint in cells.
            _snappedDrag.Initialize(baseCampController.View.mouseToGrid, model.Width, model.Height);

            name = model.Id + "(RoomView)";

            _sectorsViews = new SectorView[model.Width, model.Height];

            for (int x = 0; x < model.Width; x++)
            {
	            for (int y = 0; y < model.Height; y++)
	            {
		            Sector     sector = model.GetSector(x, y);
		            // An existing sector view with the same Id is reused, and a new one is shown
		            // only when none exists. This keeps Show from creating duplicate sector views
		            // for one sector.
		            SectorView view   = SectorController.Find(i => i.Id == sector.Id);

		            if (view == null)
			            view           = SectorController.Show(sector);
		            view.name          = "Sector (" + view.Model.Id + ")";
		            // Each sector takes the world position of its cell on the base camp grid. The
		            // collider below is sized to exactly one cell with a depth of 1.
		            view.transform.position = _snappedDrag.MouseToGrid.ConvertToWorldPosition(x, y);
		            view.SectorCollider.center = Vector3.zero;
		            view.SectorCollider.size = new Vector3(_snappedDrag.MouseToGrid.CellWidth, _snappedDrag.MouseToGrid.CellHeight, 1);
		            view.HighlightMeshObject.transform.localPosition = view.SectorCollider.center;
		            
		            _sectorsViews[x, y] = view;
	            }
            }

            for (int i = 0; i < ProductionLevelLayouts.Count; i++)
            {
	            ProductionLevelLayouts[i].SetActive(false);
            }

            // If the level is out of range, for example -1 or a level at or above Count, or the
            // entry is null, every layout stays inactive.
            if (model.Level >= 0 && model.Level < ProductionLevelLayouts.Count && ProductionLevelLayouts[model.Level] != null)
            {
	            ProductionLevelLayouts[model.Level].SetActive(true);
            }

            for (int i = 0; i < DefenseLevelLayouts.Count; i++)
            {
	            DefenseLevelLayouts[i].SetActive(false);
            }

            if (model.Level >= 0 && model.Level < DefenseLevelLayouts.Count && DefenseLevelLayouts[model.Level] != null)
            {
	            DefenseLevelLayouts[model.Level].SetActive(true);
            }

            // For example, with Width 3, Height 2 and SectorDimensions (4, 3), the center is (4,
            // 3, ColliderZOffset) and the size is (12, 6, 1). The x value uses Width - 1 while the
            // y value uses the full Height, so the two axes are offset differently.
            RoomCollider.center = new Vector3(((model.Width - 1) * roomController.SectorDimensions.x) / 2, (model.Height * roomController.SectorDimensions.y) / 2, roomController.ColliderZOffset);
            RoomCollider.size   = new Vector3(model.Width * roomController.SectorDimensions.x, model.Height * roomController.SectorDimensions.y, 1);
            HighlightMeshObject.transform.localPosition = RoomCollider.center;
            HighlightMeshObject.transform.localScale = RoomCollider.size;

            RoomObstacleLogic.Initialize();

            if (ResourceProduction != null)
            {
	            ResourceProduction.SetForceProduced(false); // Can't produce anything.
            }

            // UpdateRoomFrames switches the room to movable and back to static while it swaps
            // frames.
            UpdateRoomFrames();

            if (mouseToGrid != null)
            {
	            // Both the room grid and the input plane are initialized again with their own
	            // current dimensions.
	            mouseToGrid.Initialize(mouseToGrid.Columns, mouseToGrid.Rows);
	            inputPlane.Initialize(inputPlane.Width, inputPlane.Height);
            }
            
            // A placeholder main improvement is built on the client only when the room data has
            // none and the template names one of the two crate templates.
            if (string.IsNullOrEmpty(model.Data.main_improvement) && !string.IsNullOrEmpty(model.Template.main_improvement))
            {
	            if (model.Template.main_improvement.Equals("materialCrate") || model.Template.main_improvement.Equals("fakeCrate"))
	            {
		            String rImprovementTemplateId = model.Template.main_improvement;
		            RoomImprovementStaticModel template = _gameStaticModel.GetRoomImprovement(rImprovementTemplateId);
		            if(template == null){
		            	Debug.LogError("Missing improvement template with id "+rImprovementTemplateId);
		            }
		            else
		            {
			            RoomImprovement improvement = _roomSystem.CreateImprovementPlaceholder(model.Id, model.Template.main_improvement);
			            // The starting health is the first entry of the template's hp array.
			            improvement.HealthPoints = template.hp[0];
			            if (improvement == null)
			            {
				            Debug.LogError("Cannot create improvement " + rImprovementTemplateId);
			            }
			            else
			            {
				            // X = Model.Width puts the crate one column past the room's last
				            // column, on row 0. RefreshImprovements pins crates to the same cell.
				            improvement.X = model.Width;
				            improvement.Y = 0;
				            improvement.Orientation = RoomImprovement.EOrientation.None;
				            improvement.Index       = 0;
				            improvement.RoomId      = model.Id;
				            // The improvement takes the room data's id rather than an id of its
				            // own.
				            improvement.Id          = model.Data.id;
				            improvement.Faction = model.Faction;
				            
				            // The improvement is registered as available, then placed, then set as
				            // the main improvement, in that order.
				            model.RegisterAvailableImprovement(improvement);
				            model.PlaceImprovement(improvement);
				            model.SetMainImprovement(improvement);
			            }
		            }
	            }
            }
            
            RefreshBuildingInfo();

            ShowImprovements(model.Improvements);
            DisableImprovementsGrid(); // HACK: Showing improvement adds them to the "actives" list of MouseToGrid. So we're removing them.

            // Building animator needs this set before start animating.
            IStateValidable[] validables = GetComponentsInChildren<IStateValidable>();
            foreach (IStateValidable validable in validables){
            	validable.ResetState();
            }

            // These are collected after the improvement views have been shown, so they include
            // only the children that exist at this point. Components added later are not in these
            // arrays.
            _hoverables              = GetComponentsInChildren<IHoverable>();
            _selectables             = GetComponentsInChildren<ISelectable>();
            _validables              = GetComponentsInChildren<IStateValidable>();
            _clickables              = GetComponentsInChildren<IClickable>();
}

        /// <summary>
        /// The build is finished and the feedback played only when HasFinishedBuilding reports that
        /// no time remains.
        /// </summary>
        private void FinishBuild(){
        	if (HasFinishedBuilding())
        	{
        		roomSystem.FinishBuild(Model.Id);
                ShowFinishBuildFeedback();
        	}
        }

        private bool IsBuilding()
        {
	        return Model.Building.IsBuilding;
        }

        private bool HasFinishedBuilding()
        {
        	// Rooms of any other faction always return false here.
        	if(_playerFaction != Model.Faction){ //only player camps can finish their build remotely.
        		return false;
        	}

            // The remaining time is asked for the next level, Level + 1. A result of 0 or a
            // negative value counts as finished.
            int remainingTime = roomSystem.CalculateBuildRemainingTime(Model.Id, Model.Level + 1);
            return remainingTime <= 0;
        }

        /// <summary>
        /// On every call after the first, the old views are freed back to the controller before new
        /// ones are shown. A null array leaves an empty, non-null list, which ShowImprovement
        /// relies on.
        /// </summary>
        private void ShowImprovements(RoomImprovement[] improvements)
        {
            if (RoomImprovementViews != null)
            {
                for (int i = 0; i < RoomImprovementViews.Count; i++)
                {
                    _roomImprovementsController.FreeView(RoomImprovementViews[i]);
                }
                RoomImprovementViews.Clear();
            }
            else
            {
                RoomImprovementViews = new List<RoomImprovementView>();
            }

            if (improvements == null)
            {
                return;
            }

            foreach (RoomImprovement improvement in improvements)
            {
	            if (HasToShowImprovement(improvement))
	            {
		            RoomImprovementView improvementView = ShowImprovement(improvement);
	            }
            }
        }
        
        /// <summary>
        /// The checks run in order: a null improvement or one with no grid position is hidden,
        /// crates are always shown, and in a room that is not the player's, improvements are hidden
        /// while it is building at a level below 0.
        /// </summary>
        private bool HasToShowImprovement(RoomImprovement improvement)
        {
	        if (improvement == null)
	        {
		        return false;
	        }

	        // Improvement could not be assigned to a grid place yet.
	        if (improvement.Position == RoomImprovement.EPosition.None)
	        {
		        return false;
	        }

	        // materialCrate used to show always, requested by cor-112
	        if (improvement.TemplateId == "materialCrate")
	        {
		        return true;
	        }

	        // fakeCrate used to show always, requested by cor-112
	        if (improvement.TemplateId == "fakeCrate")
	        {
		        return true;
	        }

	        bool itsMyCamp = Model.Faction == _playerFaction;
	        
	        if (!itsMyCamp && IsBuilding() && Model.Level < 0)
	        {
		        return false;
	        }
	        
	        return true;
        }
        
        /// <summary>
        /// This builds a fresh placeholder from the template, reuses a matching view if the
        /// controller has one, and appends the view to RoomImprovementViews. Unlike
        /// ShowImprovement, it does not set a position.
        /// </summary>
        public RoomImprovementView CreateImprovementView(RoomImprovementStaticModel template, RoomImprovementDynamicModel data)
        {
            RoomImprovement improvement = _roomSystem.CreateImprovementPlaceholder(Model.Id, template.id);
            improvement.Faction = Model.Faction;

            RoomImprovementView improvementView = _roomImprovementsController.FindView(improvement);
            if (improvementView == null)
            {
                improvementView = _roomImprovementsController.Show(improvement.TemplateId, improvement) as RoomImprovementView;
            }

            if (improvementView != null)
            {
                // The entry is fetched again with GetComponent on the view's GameObject instead of
                // adding improvementView directly.
                RoomImprovementViews.Add(improvementView.GameObject.GetComponent<RoomImprovementView>());
            }

            return improvementView;
        }

        /// <summary>
        /// An existing view is updated in place and a missing one is shown. Either way, the view is
        /// placed at the improvement's cell on the room grid and appended to RoomImprovementViews,
        /// which must already exist.
        /// </summary>
        public RoomImprovementView ShowImprovement(RoomImprovement improvement)
        {
            if (improvement == null)
            {
                return null;
            }

            improvement.Faction = Model.Faction;

            RoomImprovementView improvementView = _roomImprovementsController.FindView(improvement);
            if (improvementView == null)
            {
	            improvementView = _roomImprovementsController.Show(improvement.TemplateId, improvement) as RoomImprovementView;
            }
            else
            {
	            improvementView.UpdateView(improvement);
            }

            if (improvementView == null)
            {
                return null;
            }

            improvementView.SetPosition(mouseToGrid.ConvertToWorldPosition(improvement.X, improvement.Y));

            RoomImprovementViews.Add(improvementView);

            return improvementView;
        }

        /// <summary>
        /// Only existing views are moved; missing views are skipped. Walls keep their custom
        /// placement, and crates are reset to cell (Width, 0) before they are moved.
        /// </summary>
        public void RefreshImprovements()
        {
            foreach (RoomImprovement improvement in Model.Improvements)
            {
                if (improvement == null)
                {
                    continue;
                }

                // Do not move walls, they have a custom position.
                if (improvement.Type == RoomImprovement.EType.Walls)
                {
	                continue;
                }

                // Move the material crate to the right bot of the camp
                if(improvement.TemplateId.Equals("materialCrate") || improvement.TemplateId.Equals("fakeCrate"))
                {
        			improvement.X = Model.Width;
        			improvement.Y = 0;
                }

                RoomImprovementView improvementView = _roomImprovementsController.FindView(improvement);

                if (improvementView == null)
                {
                    continue;
                }

                Vector3 position = mouseToGrid.ConvertToWorldPosition(improvement.X, improvement.Y);
                improvementView.SetPosition(position);
            }
        }

        /// <summary>
        /// Collisions are enabled on every shown improvement except walls, whose collider stays on
        /// regardless. Fake crates are also switched into decoy mode.
        /// </summary>
        public void ActivateImprovementColliders()
        {
            for (int i = 0; i < Model.Improvements.Length; i++)
            {
                if (Model.Improvements[i] == null)
                {
	                continue;
                }

                // Do not enable walls, they have an special collider for clicks and should be enable always.
                if (Model.Improvements[i].TemplateId.Equals("walls"))
                {
	                continue;
                }

                RoomImprovementView improvementView = _roomImprovementsController.FindView(Model.Improvements[i]);

                if (improvementView == null)
                {
                	continue;
                }

                improvementView.EnableCollisions();

                if (improvementView.Model.TemplateId.Equals("fakeCrate"))
                {
                    FakeCrateImprovementView fakecrateImprovement = improvementView as FakeCrateImprovementView;
                    fakecrateImprovement.SetAsDecoy();
                }
            }
        }

        /// <summary>
        /// Ground maps to row 0 and Ceiling maps to row 1. Any other value falls through to row 0.
        /// </summary>
        public Vector2 GetAvailableImprovementPositionInGrid(RoomImprovement.EPosition position)
        {
            int yPosition = 0;
            switch (position)
            {
                case RoomImprovement.EPosition.Ground:
                    yPosition = 0;
                    break;
                case RoomImprovement.EPosition.Ceiling:
                    yPosition = 1;
                    break;
            }

            // This returns the first empty column in that row. For example, in a 3-column grid
            // with cells [0,0] and [1,0] filled, Ground gives (2, 0). A full row gives (-1, -1).
            for (int i = 0; i < Model.ImprovementsGrid.GetLength(0); i++)
            {
	            if (Model.ImprovementsGrid[i, yPosition] == null)
	            {
		            return new Vector2(i, yPosition);
	            }
            }

            return new Vector2(-1, -1);
        }

        public void ShowFinishBuildFeedback()
        {
            // The effect is played at a fixed offset from the room origin: 1.75 to the right, 0.5
            // up and 5.5 toward negative z.
            Vector3 shiftPosition = transform.position;
            shiftPosition.z -= 5.5f;
            shiftPosition.x += 1.75f;
            shiftPosition.y += 0.5f;
            
            OneShotFx fx      = _oneShotFxSystem.Play("FX_BuildRoom", shiftPosition);

            _audioSystem.Play("UI-BuildRoom", AudioSystem.ECategory.Interface);
        }

        /// <summary>
        /// Each sector is placed relative to this transform using SectorDimensions, whereas Show
        /// uses the base camp grid. For example, x = 2 with SectorDimensions.x = 4 puts the sector
        /// 8 units to the right.
        /// </summary>
        public void RefreshSectors()
        {
            for (int x = 0; x < Model.Width; x++)
            {
	            for (int y = 0; y < Model.Height; y++)
	            {
		            _sectorsViews[x,y].transform.position = transform.position + (Vector3.right * roomController.SectorDimensions.x * x) +
		                                                    (Vector3.up * roomController.SectorDimensions.y * y);
	            }
            }
        }

        public void ToggleHighlight(bool toggle)
        {
	        // This returns silently until Show has filled the cached arrays.
	        if (_hoverables == null)
		        return;
	        
            for (int i = 0; i < _hoverables.Length; i++)
            {
                if (toggle)
                    _hoverables[i].OnHoverStart();
                else
                    _hoverables[i].OnHoverEnds();
            }
        }
        
        /// <summary>
        /// Because both arrays contain this view, children are reached directly and again through
        /// this view's own Select and AsValid. Select resets child states, so the validity pass has
        /// to run after the selection pass.
        /// </summary>
        public void HighlightAsValid()
        {
	        if (_selectables != null)
	        {
		        foreach (ISelectable selectable in _selectables)
		        {
			        selectable.Select();
		        }
	        }

	        if (_validables != null)
	        {
		        foreach (IStateValidable validable in _validables)
		        {
			        validable.AsValid();
		        }
	        }
        }

        /// <summary>
        /// This follows the same order as HighlightAsValid, but the final state applied to the
        /// validables is invalid.
        /// </summary>
        public void HighlightAsInvalid()
        {
	        if (_selectables != null)
	        {
		        foreach (ISelectable selectable in _selectables)
		        {
			        selectable.Select();
		        }
	        }

	        if (_validables != null)
	        {
		        foreach (IStateValidable validable in _validables)
		        {
			        validable.AsInvalid();
		        }
	        }
        }

        /// <summary>
        /// This undoes either highlight by deselecting every selectable and resetting every
        /// validable.
        /// </summary>
        public void TurnOffHighlight()
        {
	        if (_selectables != null)
	        {
		        foreach (ISelectable selectable in _selectables)
		        {
			        selectable.Deselect();
		        }
	        }

	        if (_validables != null)
	        {
		        foreach (IStateValidable validable in _validables)
		        {
			        validable.ResetState();
		        }
	        }
        }

        public bool IsSelected { get; private set; }

        /// <summary>
        /// This view is skipped in the loop, because calling Select on itself would recurse without
        /// end.
        /// </summary>
        public void Select()
        {
	        if (_selectables != null)
	        {
		        for (int i = 0; i < _selectables.Length; i++)
		        {
			        if (_selectables[i] == this)
				        continue;

			        _selectables[i].Select();
			        
			        // UGLY: Dealing with the fact that you could click (and select a camp) just after it has been respawned after death, so the state is not ready yet.
			        IStateValidable stateValidable = _selectables[i] as IStateValidable;
			        if (stateValidable != null)
				        stateValidable.ResetState();
		        }
	        }

	        IsSelected = true;
	        if (_battleController.Battle != null)
	        {
		        // The select sound is played when there is no battle, or when a battle exists but
		        // has not started or has already finished. The sound id is the template id
		        // followed by "_select".
		        if (!_battleController.Battle.started.Value || _battleController.Battle.finished.Value) // game is not running yet (room selecting/editing)
		        {
			        _audioSystem.Play(Model.Template.id+"_select", AudioSystem.ECategory.Object);
		        }
	        }
	        else
	        {
		        _audioSystem.Play(Model.Template.id+"_select", AudioSystem.ECategory.Object);
	        }
        }

        /// <summary>
        /// Like Select, this skips itself to avoid recursing, and it plays no sound.
        /// </summary>
        public void Deselect()
        {
	        if (_selectables != null)
	        {
		        for (int i = 0; i < _selectables.Length; i++)
		        {
			        if (_selectables[i] == this)
				        continue;

			        _selectables[i].Deselect();
		        }
	        }

	        IsSelected = false;
        }

        /// <summary>
        /// Every cached clickable receives the click. Nothing happens before Show has run.
        /// </summary>
        public void OnClicked()
        {
	        if (_clickables == null)
		        return;
	        
            for (int i = 0; i < _clickables.Length; i++)
            {
                _clickables[i].OnClick();
            }
        }

        public void MakeMovable()
        {
            // The drag helper is initialized again with the current footprint before it is
            // enabled, so a room whose size has changed snaps correctly.
            _movable.MakeMovable();
            _snappedDrag.Initialize(baseCampController.View.mouseToGrid, Model.Width, Model.Height);
			_snappedDrag.enabled = true;
        }

        /// <summary>
        /// Lightmaps are applied before _movable.MakeStatic. This matters because ApplyLightmaps
        /// acts only while the state is still Movable.
        /// </summary>
        public void MakeStatic()
		{
			DisableImprovementsGrid();
			ApplyLightmaps();
			_movable.MakeStatic();
			_snappedDrag.enabled = false;
		}

		/// <summary>
		/// The lightmap data is applied only in the Movable state. The Static state does nothing
		/// here.
		/// </summary>
		public void ApplyLightmaps()
		{
			if (_lightmapping == null)
			{
				return;
			}

			if (_movable.State == MovableStatic.EState.Movable)
			{
				_lightmapping.Apply();
			}
			else if (_movable.State == MovableStatic.EState.Static)
			{
			}
		}

		public override void Clean()
		{
			base.Clean();

			// The room is made movable first, before its sector and improvement views are freed.
			_movable.MakeMovable();

            // Clean sectors
            for (int x = 0; x < _sectorsViews.GetLength(0); x++)
            {
	            for (int y = 0; y < _sectorsViews.GetLength(1); y++)
	            {
		            SectorController.FreeView(_sectorsViews[x, y]);
	            }
            }

            // Clean improvements
            for (int i = 0; i < RoomImprovementViews.Count; i++)
            {
                _roomImprovementsController.FreeView(RoomImprovementViews[i]);
            }

            RoomImprovementViews.Clear();

            HideInfoOverlay();

            HideBuildingInProgressVisuals();

            if (ResourceProduction != null)
            {
                ResourceProduction.Clean();
            }

            Deselect();
            ToggleHighlight(false);
        }

        /// <summary>
        /// The result is in world units. For example, Height 2 with SectorDimensions.y = 3 gives 6.
        /// </summary>
        public float GetDimensionHeight()
        {
            return Model.Height * roomController.SectorDimensions.y;
        } 

        /// <summary>
        /// The center cell is the room origin plus the floored half-size, measured on the base camp
        /// grid. The pivot inside that cell depends on the parity of each dimension.
        /// </summary>
        public Vector3 CalculateCenterPoint()
        {
            MouseToGrid mouseToGrid = baseCampController.View.mouseToGrid;
            int         centerX      = Mathf.FloorToInt(Model.Width / 2f);
            int         centerY      = Mathf.FloorToInt(Model.Height  / 2f);
            bool        isWidthEven  = Model.Width  % 2 == 0;
            bool        isHeightEven = Model.Height % 2 == 0;
            int         posX         = Model.X + centerX;
            int         posY         = Model.Y + centerY;

            // For example, Width 4, Height 3 at X = 10, Y = 0 gives cell (12, 1). The width is
            // even and the height is odd, so the MiddleLeft pivot of that cell is used. When both
            // dimensions are odd, Middle is used.
            if (isWidthEven && isHeightEven)
            {
                return mouseToGrid.ConvertToWorldPosition(posX, posY, MouseToGrid.EPivotType.BottomLeft);
            }

            if (isWidthEven)
            {
                return mouseToGrid.ConvertToWorldPosition(posX, posY, MouseToGrid.EPivotType.MiddleLeft);
            }

            if (isHeightEven)
            {
                return mouseToGrid.ConvertToWorldPosition(posX, posY, MouseToGrid.EPivotType.TopMiddle);
            }

            return mouseToGrid.ConvertToWorldPosition(posX, posY, MouseToGrid.EPivotType.Middle);
        }

        public void ShowInfoOverlay()
        {
            // The controller returns the view, which is kept here so HideInfoOverlay knows an
            // overlay is up.
            _infoOverlayView = _infoOverlayController.Show(Model);
        }

        public void HideInfoOverlay()
        {
	        if (_infoOverlayView != null)
	        {
		        _infoOverlayController.FreeView();
		        _infoOverlayView = null;
	        }
        }

        /// <summary>
        /// The first call creates the build-progress view, and later calls refresh it with the
        /// current Model.
        /// </summary>
        public void ShowBuildingInProgressVisuals()
        {
            if (_buildingInfoView == null)
            {
	            _buildingInfoView = _buildingInfoController.Show(Model);
            }
            else
            {
	            _buildingInfoView.UpdateView(Model);
            }
            
        }

        /// <summary>
        /// Calling this when nothing is shown does nothing, so it is safe to call repeatedly.
        /// </summary>
        public void HideBuildingInProgressVisuals()
        {
            if (_buildingInfoView == null)
            {
	            return;
            }
            
            _buildingInfoController.FreeView(_buildingInfoView);
            _buildingInfoView = null;
        }

        public void RefreshBuildingInfo()
        {
            if (Model == null || Model.Building == null)
            {
	            // HACK: Weird bug when assignRoomByLevel is called at inspector on play mode.
	            return;
            }
            
            // The build progress view is shown or hidden from the model's building flag alone.
            if (Model.Building.IsBuilding)
            {
                ShowBuildingInProgressVisuals();
            }
            else
            {
                HideBuildingInProgressVisuals();
            }
        }

        public void StartBuildingAction(int remainingTime)
        {
			Debug.Log(name + ": Starting building! remainingTime " + remainingTime);
            // A remaining time of 0 or less only logs the message and shows nothing.
            if (remainingTime <= 0)
            {
                return;
            }

            ShowBuildingInProgressVisuals();
        }

        void SearchForRenderersInChildren()
        {
            _rendererList = GetComponentsInChildren<Renderer>();
        }

        /// <summary>
        /// Any fade already running is stopped before the new one starts, so two coroutines never
        /// write the same material instance.
        /// </summary>
        public void EnableFogOfWar(){
            SearchForRenderersInChildren();
			if(_rendererList != null && fogOfWarTransitionMaterial != null && fogOfWarMaterial != null && roomMaterial != null){
                if(FogOfWarCoroutine != null){
                    StopCoroutine(FogOfWarCoroutine);
                }
                IsFogOfWarEnabled = true;
                FogOfWarCoroutine = StartCoroutine(FadeFogOfWar(roomMaterial, fogOfWarMaterial));
			}
        }

        /// <summary>
        /// This is the reverse of EnableFogOfWar: it fades from the fogged material back to the
        /// room material.
        /// </summary>
        public void DisableFogOfWar(){
            SearchForRenderersInChildren();
			if(_rendererList != null && fogOfWarTransitionMaterial != null && fogOfWarMaterial != null && roomMaterial != null){
                if(FogOfWarCoroutine != null){
                    StopCoroutine(FogOfWarCoroutine);
                }
				IsFogOfWarEnabled = false;
				FogOfWarCoroutine = StartCoroutine(FadeFogOfWar(fogOfWarMaterial, roomMaterial));
			}
		}

		/// <summary>
		/// Slot 0 of the first renderer gets the transition material. Reading r.material then makes
		/// a per-renderer copy, and that copy is placed in slot 0 of every other renderer, so one
		/// SetFloat call drives them all.
		/// </summary>
		IEnumerator FadeFogOfWar(Material fromMaterial, Material toMaterial){
			float fromGrayscale = fromMaterial.GetFloat("_GreyscaleFactor");
			float toGrayscale = toMaterial.GetFloat("_GreyscaleFactor");
			Material materialInstance = null;
			Material[] materials;
			foreach(Renderer r in _rendererList){
				materials = r.materials;
				if(materialInstance == null){
					materials[0] = fogOfWarTransitionMaterial;
					r.materials = materials;
					r.material.SetFloat("_GreyscaleFactor", fromGrayscale);
					materialInstance = r.material;
				} else{
					materials[0] = materialInstance;
					r.materials = materials;
				}
			}
			float greyscale = fromGrayscale;
			// Time when the movement started.
			float start = Time.time;
			float elapsed = 0f;
			while(elapsed < fadeDuration && fadeDuration != 0){
				elapsed = (Time.time - start);
				// For example, fading 0 to 1 over 1 second gives a greyscale of 0.25 at 0.25
				// seconds. The clamp keeps the final frame at exactly the target value.
				float normalisedTime = Mathf.Clamp(elapsed / fadeDuration, 0.0f, 1.0f);
				// Interpolate the greyscale
				greyscale = Mathf.Lerp(fromGrayscale, toGrayscale, normalisedTime);
				materialInstance.SetFloat("_GreyscaleFactor", greyscale);
				yield return null;
			}
			// When the fade ends, slot 0 of every renderer gets the target shared material, which
			// replaces the transition instance.
			foreach(Renderer r in _rendererList){
				materials = r.sharedMaterials;
				materials[0] = toMaterial;
				r.sharedMaterials = materials;
			}
			yield return null;
        }

        /// <summary>
        /// Characters are included only if they are alive, and also visible when mustBeVisible is
        /// true. Improvements other than walls are included whenever they are alive, with no
        /// visibility check.
        /// </summary>
        public List<ITargeteable> GetAliveTargeteablesFromRoom(bool mustBeVisible = true)
        {
            List<ITargeteable> targeteables = new List<ITargeteable>();

            CharacterView characterView;
            foreach (var character in Model.Characters)
            {
                characterView = _characterController.FindView(character);
                if (characterView != null)
                {
                	ITargeteable ta = characterView as ITargeteable;
	                if (ta.Health.IsAlive)
	                {
	                	if(mustBeVisible && !ta.IsVisible) continue; //only adds if it's visible to the player
	                	targeteables.Add(ta);
	                }
                }
            }

            RoomImprovementView improvementView;
            for (int i = 0; i < Model.Improvements.Length; i++)
            {
                if (Model.Improvements[i] == null)
                {
	                continue;
                }

                // Do not include walls
                if (Model.Improvements[i].TemplateId.Equals("walls"))
                {
	                continue;
                }

                improvementView = _roomImprovementsController.FindView(Model.Improvements[i]);
                if (improvementView != null)
                {
                	ITargeteable ta = improvementView as ITargeteable;
                	if (ta.Health.IsAlive)
                	{
                		targeteables.Add(ta);
	                }
                }
            }
            return targeteables;
        }

        /// <summary>
        /// Every found character and non-wall improvement view is made visible. Views the
        /// controllers cannot find are skipped.
        /// </summary>
        public void SetDefensesAsVisible()
        {
            CharacterView characterView;
            foreach (var character in Model.Characters)
            {
                characterView = _characterController.FindView(character);
                if (characterView != null)
                {
                    characterView.MakeVisible();
                }
            }

            RoomImprovementView improvementView;
            for (int i = 0; i < Model.Improvements.Length; i++)
            {
                if (Model.Improvements[i] == null)
                {
	                continue;
                }

                // Do not hide walls.
                if (Model.Improvements[i].TemplateId.Equals("walls"))
                {
	                continue;
                }
                
                improvementView = _roomImprovementsController.FindView(Model.Improvements[i]);
                if (improvementView != null)
                {
                    improvementView.MakeVisible();
                }
            }
        }

        /// <summary>
        /// This is the counterpart of SetDefensesAsVisible, and walls are again left out.
        /// </summary>
        public void SetDefensesAsInvisible()
        {
            foreach (var character in Model.Characters)
            {
                CharacterView characterView = _characterController.FindView(character);
                if (characterView != null)
                {
                    characterView.MakeInvisible();
                }
            }

            foreach (var improvement in Model.Improvements)
            {
                if (improvement == null)
                {
	                continue;
                }

                // Do not hide walls.
                if (improvement.TemplateId.Equals("walls"))
                {
	                continue;
                }
                
                RoomImprovementView improvementView = _roomImprovementsController.FindView(improvement);
                if (improvementView != null)
                {
                    improvementView.MakeInvisible();
                }
            }
        }

        /// <summary>
        /// Non-wall improvement GameObjects are deactivated, and this method does not reactivate
        /// them.
        /// </summary>
        public void DeactiveImprovements()
        {
            for (int i = 0; i < Model.Improvements.Length; i++)
            {
                if (Model.Improvements[i] == null)
                {
	                continue;
                }

                // Do not hide walls.
                if (Model.Improvements[i].TemplateId.Equals("walls"))
                {
	                continue;
                }
                
                RoomImprovementView improvementView = _roomImprovementsController.FindView(Model.Improvements[i]);
                if (improvementView != null)
                {
                    improvementView.gameObject.SetActive(false);
                }
            }
        }

        public void EnableImprovementsGrid()
        {
            // The grid subscribes to its events before its GameObject is activated.
            // DisableImprovementsGrid does the same steps in reverse.
            mouseToGrid.SubscribeToEvents();
            mouseToGrid.gameObject.SetActive(true);
        }

        public void DisableImprovementsGrid()
        {
            mouseToGrid.UnSubscribeToEvents();
            mouseToGrid.gameObject.SetActive(false);
        }

        public void UpdateRoomFrames()
        {
            // The frame level comes from a walls improvement if the room has one, and the last
            // walls entry found wins. Otherwise the room's own level is used. For example, a room
            // at Level 2 with walls at Level 1 uses level 1 frames.
            int generalLevel = Model.Level;

            if (_roomFramesLogic != null)
            {
                // The frames are swapped while the room is movable, and then only the
                // MovableStatic component is made static. This neither disables the improvement
                // grid nor applies lightmaps.
                _movable.MakeMovable();
                
                int wallsLevel = -1;

                foreach (RoomImprovement improvement in Model.Improvements)
                {
                    if (improvement != null && improvement.TemplateId == "walls")
                    {
                        wallsLevel = improvement.Level;
                    }
                }

                if (wallsLevel == -1)
                {
                    wallsLevel = generalLevel;
                }

                _roomFramesLogic.ReplaceFramesByLevel(Model.Template.id, wallsLevel);
                _movable.MakeStatic();
            }
        }
        
		/// <summary>
		/// This changes only through AsValid and AsInvalid. ResetState leaves it as it is.
		/// </summary>
		public bool IsValid { get; private set; } = false;
		
		/// <summary>
		/// The flag is set before the array is checked, so it is updated even before Show has run.
		/// </summary>
		public void AsValid()
		{
			IsValid = true;
			
			if (_validables == null)
				return;

			for (int i = 0; i < _validables.Length; i++)
			{
				if (_validables[i] == this)
					continue;

				_validables[i].AsValid();
			}
		}

		public void AsInvalid()
		{
			IsValid = false;
			
			if (_validables == null)
				return;

			for (int i = 0; i < _validables.Length; i++)
			{
				if (_validables[i] == this)
					continue;

				_validables[i].AsInvalid();
			}
		}

		/// <summary>
		/// Each child validable is reset, with this view skipped to avoid recursing.
		/// </summary>
		public void ResetState()
		{
			if (_validables == null)
				return;

			foreach (IStateValidable validable in _validables)
			{
				if (validable == this)
					continue;

				validable.ResetState();
			}
		}

		#region Gizmos

		private void OnDrawGizmos()
		{
			Vector3 startingPosition = transform.position;
			Vector3 endPos1          = transform.position + transform.right * (_cellWidth * _width);
			Vector3 endPos2          =
				transform.position + transform.right * (_cellWidth * _width) + transform.up * (_cellHeight * _height);
			Vector3 endPos3 = transform.position + transform.up * (_cellHeight * _height);

			// The outline is shifted back by half a cell on each axis. This puts its corners on
			// cell edges when the transform sits at the center of the first cell, for example
			// spanning (-1, -1) to (5, 1) for 2×2 cells with _width 3 and _height 1.
			Vector3 offset = -transform.right * _cellWidth / 2 - transform.up * _cellHeight / 2;

			startingPosition += offset;
			endPos1 += offset;
			endPos2 += offset;
			endPos3 += offset;

			Gizmos.color = Color.cyan;
			Gizmos.DrawLine(startingPosition, endPos3);
			Gizmos.DrawLine(endPos3, endPos2);
			Gizmos.DrawLine(endPos2, endPos1);
			Gizmos.DrawLine(endPos1, startingPosition);

			if (mouseToGrid == null)
				return;

			for (int y = 0; y < mouseToGrid.Columns; y++)
			{
				for (int x = 0; x < mouseToGrid.Rows; x++)
				{
					DrawGridCellGizmo(y, x, mouseToGrid, Model);
				}
			}
		}

		private void DrawGridCellGizmo(int x, int y, MouseToGrid grid, RoomModel room)
		{
		}

		#endregion
	}
}
