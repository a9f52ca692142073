/*
 * Runs the room-editing mode, where a player moves and rotates a room's improvements on its grid
 * and then commits or reverts the layout. A grid click looks up an improvement, first in the
 * room's grid and then in a per-cell holding table (_limbo). The click wraps the improvement in an
 * ImprovementEditor model, gets a view for it from the editor controller and selects it. Editor
 * views report selection, deselection and position changes over the message bus, and the handlers
 * keep _limbo in step with where each improvement sits. SetTarget must run before the menu is
 * shown, because ShowMenu needs RoomToShow and _limbo is sized from the room grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Messaging;
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Controllers.Rooms.Improvements;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Improvements;
using Zaltanix.Zombies.Systems.Rooms;
using Zaltanix.Zombies.Systems.Rooms.Improvements;
using Zaltanix.Zombies.Utils;
using Zaltanix.Zombies.Utils.Localization;
using Zaltanix.Zombies.Utils.Logging;
using Zaltanix.Zombies.Utils.Messaging;
using Zaltanix.Zombies.Utils.Services;
using Zaltanix.Zombies.Views.BaseCamps;
using Zaltanix.Zombies.Views.Players;
using Zaltanix.Zombies.Views.Rooms;
using Zaltanix.Zombies.Views.Rooms.Improvements;
using Zaltanix.Zombies.Views.Rooms.Improvements.Events;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.Zombies.UI.Menus
{
    /// <summary>
    /// Fills in the base menu's initialize, show, hide, clean and subscribe hooks. The subscribe
    /// pair wires the four bus events and the three buttons.
    /// </summary>
    public class EditImprovementsMenu : Menu
    {
        /// <summary>
        /// Its clicks go to OnRotateButtonClick, which rotates only the currently selected editor
        /// view.
        /// </summary>
        [SerializeField] private Button _rotationButton;
        /// <summary>
        /// Repositioned every frame over the followed object. It is shown while an editor is
        /// selected, and hidden when nothing is followed.
        /// </summary>
        [SerializeField] private GameObject _rotateButtonContainer;
        [SerializeField] private Button _saveButton;
        [SerializeField] private Button _cancelButton;

        /// <summary>
        /// The fields marked [Inject] are filled by Zenject, so they are null until injection has
        /// happened.
        /// </summary>
        [Inject] private BaseCampController _baseCampController;
        [Inject] private RoomSystem         _roomSystem;

        [Inject] private RoomImprovementsEditorController  _roomImprovementsEditorController;
        [Inject] private ImprovementEditorController       _improvementEditorController;

        [Inject] private IMessageBus _messageBus;

        // All the active editors
        private List<ImprovementEditor> _editors;

        // Keeps track of the new position of each moved improvement before saving the final result
        private List<RoomImprovement>[,] _limbo;

        // The improvement currently selected for editing
        private ImprovementEditorView _selectedEditorView;

        /// <summary>
        /// The scene transform the rotate container tracks. Null stops tracking and goes with a
        /// hidden container.
        /// </summary>
        private Transform            _objectInGameSceneToFollow;
        private RoomImprovementView  _improvementSelected;
        
        private RectTransform _rectTransform;
        /// <summary>
        /// Main camera cached once in InitializeMenu and used only by WorldToUIPoint for screen
        /// placement.
        /// </summary>
        private Camera _camera;

        /// <summary>
        /// Returned by the editor controller in ShowMenu. The grid lookups read the room model
        /// through it, so they depend on ShowMenu having run.
        /// </summary>
        private RoomView _roomView;

        /// <summary>
        /// Callers can only set it; the menu runs it after a successful save, and CleanMenu resets
        /// it to null so a callback never carries over to the next session.
        /// </summary>
        public Action OnSaveAction { private get; set; }

        public Action OnCancelAction { private get; set; }

        /// <summary>
        /// Write-only. A null value hides the rotate container. Otherwise the container appears
        /// only when the improvement HasOrientation and is placed at once.
        /// </summary>
        public RoomImprovementView ObjectInSceneToFollow {
                    
            set {
                _improvementSelected = value;
        
                if ( value == null )
                {
                    _objectInGameSceneToFollow = null;
                    _rotateButtonContainer.gameObject.SetActive( false );
                }
                else
                {
                    _objectInGameSceneToFollow = _improvementSelected.transform;
                    _rotateButtonContainer.gameObject.SetActive( value.HasOrientation );
                    // Places the container immediately instead of waiting for the next Update, so
                    // it does not show one frame at a stale spot.
                    UpdateRotateButtonPosition();
                }
            }
        }

        public RoomModel RoomToShow { get; private set; } = null;

        public string TargetGagdet { get; private set; }

        /// <summary>
        /// Resets the selection, caches the rect and camera, and creates an empty editor list that
        /// CleanMenu later clears and reuses.
        /// </summary>
        protected override void InitializeMenu()
        {
            _selectedEditorView = null;
            _rectTransform = GetComponent<RectTransform>();
            _camera = Camera.main;
            _editors = new List<ImprovementEditor>();
        }

        /// <summary>
        /// Stores the target and builds a _limbo table the same size as the room's
        /// ImprovementsGrid; for example a 6x4 grid gives 24 cells.
        /// </summary>
        public void SetTarget( RoomModel room, string targetGagdet )
        {
            RoomToShow = room;
            TargetGagdet = targetGagdet;

            _limbo = new List<RoomImprovement>[room.ImprovementsGrid.GetLength( 0 ),
                room.ImprovementsGrid.GetLength( 1 )];

            for ( var x = 0; x < _limbo.GetLength( 0 ); x++ )
            {
                for ( var y = 0; y < _limbo.GetLength( 1 ); y++ )
                {
                    // Each cell gets its own list, so adding to one cell never touches another;
                    // CleanMenu relies on every cell being non-null.
                    _limbo[x, y] = new List<RoomImprovement>();
                }
            }
        }

        /// <summary>
        /// Empties every limbo cell but keeps the array, so it relies on SetTarget having created
        /// _limbo first. The save and cancel callbacks are dropped.
        /// </summary>
        protected override void CleanMenu()
        {
            _editors.Clear();

            for ( var x = 0; x < _limbo.GetLength( 0 ); x++ )
            {
                for ( var y = 0; y < _limbo.GetLength( 1 ); y++ )
                {
                    _limbo[x, y].Clear();
                }
            }

            _selectedEditorView = null;
            OnSaveAction = null;
            OnCancelAction = null;
        }

        protected override void ShowMenu()
        {
            // Without a target room nothing is initialized and the rotate container's visibility
            // is left untouched.
            if ( RoomToShow == null )
            {
                Debug.LogError( "Trying to show room improvements menu without a target room!" );
                return;
            }

            // The controller builds the editable room view from the model and target; the visual
            // grid is then driven by that view's mouseToGrid mapping.
            _roomView = _roomImprovementsEditorController.Initialize( RoomToShow, TargetGagdet );
            _roomImprovementsEditorController.ShowVisualGrid( _roomView.mouseToGrid, _roomView );

            // Select the improvement matching the TargetGadget, if any
            if ( !string.IsNullOrEmpty( TargetGagdet ) )
            {
                RoomImprovement targetImprovement = null;
                // Scans every improvement view and skips null entries; if several share the
                // template id, the last match in the list wins.
                foreach ( var improvementView in _roomView.RoomImprovementViews )
                {
                    if ( improvementView == null )
                    {
                        continue;
                    }
                    
                    if ( improvementView.Model.Template.id == TargetGagdet )
                    {
                        targetImprovement = improvementView.Model;
                    }
                }
                
                if ( targetImprovement != null )
                {
                    // Selects the target directly rather than through SelectEditor, setting the
                    // same follow target, container and selection fields by hand.
                    var editorModel = CreateEditor( _roomView.Model, targetImprovement );
                    var editorView = _improvementEditorController.Show( editorModel );
                    
                    _rotateButtonContainer.SetActive( true );
                    _objectInGameSceneToFollow = editorView.transform;
                    editorView.Select();
                    _selectedEditorView = editorView;
                }
            }

            // Final visibility follows whether anything ended up being followed, which hides the
            // container when no target matched.
            _rotateButtonContainer.SetActive( _objectInGameSceneToFollow != null );
        }

        /// <summary>
        /// Commits only if the selected view and every editor view that is still shown report
        /// IsValid; editors whose view cannot be found are not checked.
        /// </summary>
        public void OnSaveChangesButtonClicked()
        {
            var result = true;

            // Check currently selected editor, if any
            if ( _selectedEditorView != null )
            {
                if ( !_selectedEditorView.IsValid )
                {
                    result = false;
                }
            }

            // Check all other editors
            foreach ( var editor in _editors )
            {
                var editorView = _improvementEditorController.Find( x => x == editor);
                if ( editorView == null )
                {
                    continue;
                }
                
                // Valid views are deselected during this scan even if a later view then makes the
                // save fail.
                if ( editorView.IsValid )
                {
                    DeselectEditor( editorView );
                }
                else
                {
                    result = false;
                }
            }

            if ( result )
            {
                // Deselect current editor, finalizing the new world position and status
                DeselectEditor( _selectedEditorView );

                // Destroy all active editors
                _improvementEditorController.FreeAll();
                _roomImprovementsEditorController.HideVisualGrid();
                
                // List cloned to prevent problem when destroying the editors
                var editorsCopy = new List<ImprovementEditor>(_editors);
                // DestroyEditor removes entries from _editors, so the loop walks a copy to keep
                // the enumeration valid.
                foreach ( var editor in editorsCopy )
                {
                    DestroyEditor( editor.Improvement );
                }
                
                // Editors are released and the grid hidden before the controller saves the room
                // view's layout.
                _roomImprovementsEditorController.SaveChanges( _roomView );
                
                // The room system then rebuilds the room's internal layout by id, after the save
                // has been applied.
                _roomSystem.UpdateInternalLayout( _roomView.Model.Id );

                OnSaveAction?.Invoke();
                // Both the save path and the cancel path end by switching the base camp view back
                // to management mode.
                _baseCampController.View.EnterManagementMode();
            }
            else
            {
                // On failure no editor is destroyed, so the player can keep adjusting the invalid
                // placement and try again.
                ShowInvalidLayoutPopup();
            }
        }

        public void ShowInvalidLayoutPopup()
        {
            var title = LocalizationSystem.Localize( "UI_EDIT_IMPROVEMENTS_ERROR_TITLE",
                LocalizationSystem.ECategory.UI );
            var message = LocalizationSystem.Localize( "UI_EDIT_IMPROVEMENTS_ERROR_MESSAGE",
                LocalizationSystem.ECategory.UI );
            // Shows a localized title and message in the named notification for 3.5 seconds.
            UIManager.ShowNotification( "Notification-Zombies", 3.5f,
                true, title, message );
        }

        /// <summary>
        /// Works in two passes over a copy of _editors. Every improvement is first removed from its
        /// CurrentPosition, and only then is any view told to cancel. No restore runs while another
        /// moved improvement still sits at its current spot.
        /// </summary>
        public void OnCancelChangesButtonClicked()
        {

            var editorsCopy = new List<ImprovementEditor>( _editors );

            // Force all the views to reset back to their initial positions
            foreach ( var editor in editorsCopy )
            {
                var editorView = _improvementEditorController.Find( model => model == editor );
                if ( editorView == null )
                {
                    // A view freed earlier (for example after a valid deselect) is shown again, so
                    // the reset can still run through it.
                    editorView = _improvementEditorController.Show( editor );
                }

                // Reset the view to the model's original position,
                // if it exists and has been moved
                editorView.RemoveImprovementAt( editorView.Model.Improvement, editorView.Model.Room,
                    editorView.Model.CurrentPosition );
            }

            foreach ( var editor in editorsCopy )
            {
                var editorView = _improvementEditorController.Find( model => model == editor );
                if ( editorView == null )
                {
                    editorView = _improvementEditorController.Show( editor );
                }
                
                editorView.CancelChanges();
                // Each editor is dropped from _editors and its view freed right after its own
                // cancel, one editor at a time.
                DestroyEditor( editor.Improvement );
                
                // We no longer control this view, release it so other editors can use it
                _improvementEditorController.FreeView( editorView );
            }

            editorsCopy.Clear();
            _roomImprovementsEditorController.HideVisualGrid();

            OnCancelAction?.Invoke();
            _baseCampController.View.EnterManagementMode();
        }

        /// <summary>
        /// Closing the menu behaves exactly like pressing cancel, reverting every pending move.
        /// </summary>
        public override void OnCloseButtonClick()
        {
            OnCancelChangesButtonClicked();
        }

        protected override void HideMenu()
        {
            Clean();
        }

        /// <summary>
        /// Moves the improvement's limbo entry to the new cell. If X or Y falls outside the table,
        /// AddToLimbo rejects it and the improvement drops out of limbo.
        /// </summary>
        private void OnEditorPositionChanged( IMessageBusEvent eventData )
        {
            if ( !( eventData is ImprovementEditorViewPositionChangedEvent improvementEditorViewPositionChangedEvent ) )
            {
                return;
            }

            var improvement = improvementEditorViewPositionChangedEvent.EditorView.Model.Improvement;

            RemoveFromLimbo( improvement );
            AddToLimbo( improvement, improvementEditorViewPositionChangedEvent.X,
                improvementEditorViewPositionChangedEvent.Y );
        }

        /// <summary>
        /// The float position is cast to int, which truncates toward zero. For example, (2.7, 1.2)
        /// reads cell (2, 1), and (-0.5, 0) reads cell (0, 0). The room grid is checked before
        /// limbo.
        /// </summary>
        public void OnGridClicked( Vector2 gridPosition )
        {
            // Check if any improvement is available at the target position
            // May return a valid improvement if an improvement exists at the target position,
            // or null in case there's no avaible improvements at targeted point
            var improvement = GetFromRoom( gridPosition );
            if ( improvement == null )
            {
                improvement = GetFromLimbo( gridPosition );
            }

            // Whether we currently have a selected but invalid editor
            var currentIsInvalid = _selectedEditorView != null && !_selectedEditorView.IsValid;
            
            // Whether we currently have a selected editor
            var currentIsValid = _selectedEditorView != null;
            
            // Abort if we already have a selected editor controlling the targeted improvement
            var currentMatchesTarget = _selectedEditorView != null && _selectedEditorView.Model.Improvement == improvement;
            
            // Clicking the improvement that is already selected keeps the current selection
            // unchanged.
            if ( currentMatchesTarget )
            {
                return;
            }
            
            // Deselect currently selected editor (valid or invalid)
            if ( currentIsValid )
            {

                if ( currentIsInvalid )
                {
                    DeselectEditor( _selectedEditorView );
                }
                else
                {
                    DeselectEditor( _selectedEditorView );
                }
            }
            
            // If no improvement exists at the target position, nothing else to select
            if ( improvement == null )
            {
                
                // An empty cell only clears the previous selection.
                return;
            }
            
            // Find an editor controlling the targeted improvement
            var editor = FindEditor( improvement );
            
            // Create a new editor if no editor controls the targeted improvement
            if ( editor == null )
            {
                // The first time an improvement is touched it gets a new editor; later clicks
                // reuse the one found in _editors.
                editor = CreateEditor( _roomView.Model, improvement );
            }
            
            // Find the editor view controlling the target editor model, or create one if it doesn't exist
            var editorView = _improvementEditorController.Find(x => x.Improvement == editor.Improvement);
            // The view is matched by improvement rather than by editor instance; if none is shown,
            // the controller shows one for this editor.
            if ( editorView == null )
            {
                editorView = _improvementEditorController.Show( editor );
            }
            SelectEditor( editorView );
        }

        /// <summary>
        /// Makes the view the single selection and points the rotate container at it. It returns
        /// false and changes nothing for a null view.
        /// </summary>
        private bool SelectEditor( ImprovementEditorView editorView )
        {
            if ( editorView == null )
            {
                return false;
            }

            editorView.Select();

            _selectedEditorView = editorView;
            _objectInGameSceneToFollow = editorView.transform;
            _rotateButtonContainer.gameObject.SetActive( true );

            return true;
        }

        /// <summary>
        /// Clears the selection fields whichever view is passed, and returns false without changes
        /// for null, which lets callers pass _selectedEditorView unchecked.
        /// </summary>
        private bool DeselectEditor( ImprovementEditorView editorView )
        {
            if ( editorView == null )
            {
                return false;
            }

            editorView.Deselect();

            _selectedEditorView = null;
            _objectInGameSceneToFollow = null;
            _rotateButtonContainer.gameObject.SetActive( false );

            return true;
        }

        private ImprovementEditor GetEditor( Vector2 gridPosition )
        {
            return GetEditor( ( int )gridPosition.x, ( int )gridPosition.y );
        }

        /// <summary>
        /// Reads the improvement from limbo only (first entry in the cell) and maps it to its
        /// editor, or returns null when either is missing.
        /// </summary>
        private ImprovementEditor GetEditor( int x, int y )
        {
            var improvement = GetFromLimbo( x, y );
            if ( improvement == null )
            {
                improvement = GetFromLimbo( x, y );
            }

            if ( improvement == null )
            {
                return null;
            }

            return FindEditor( improvement );
        }

        /// <summary>
        /// Deselects the view only when it is valid and reports whether it did.
        /// </summary>
        private bool SaveFinalChanges( ImprovementEditorView editorView )
        {
            // Final check for border collisions with the parent room
            if ( !editorView.IsValid )
            {
                return false;
            }

            editorView.Deselect();
            return true;
        }

        private void Update()
        {
            UpdateRotateButtonPosition();
        }

        /// <summary>
        /// Moves the container only while there is a follow target and the container is active in
        /// the hierarchy.
        /// </summary>
        private void UpdateRotateButtonPosition()
        {
            if ( _objectInGameSceneToFollow != null )
            {
                if ( _rotateButtonContainer != null && _rotateButtonContainer.activeInHierarchy )
                {
                    _rotateButtonContainer.transform.localPosition = WorldToUIPoint( _objectInGameSceneToFollow.position );
                }
            }
        }

        /// <summary>
        /// Rotation applies to the selected view only; with no selection the click does nothing.
        /// </summary>
        private void OnRotateButtonClick()
        {
            if ( _selectedEditorView == null )
            {
                return;
            }

            _selectedEditorView.Rotate();
        }

        // Table manipulation helpers
        
        private RoomImprovement GetFromRoom( Vector2 gridPosition )
        {
            return GetFromRoom( ( int )gridPosition.x, ( int )gridPosition.y );
        }

        /// <summary>
        /// Bounds are checked against the room model's grid. Out-of-range coordinates return null,
        /// and so does an empty cell.
        /// </summary>
        private RoomImprovement GetFromRoom( int x, int y )
        {
            if ( x < 0 )
            {
                return null;
            }

            if ( y < 0 )
            {
                return null;
            }

            if ( x >= _roomView.Model.ImprovementsGrid.GetLength( 0 ) )
            {
                return null;
            }

            if ( y >= _roomView.Model.ImprovementsGrid.GetLength( 1 ) )
            {
                return null;
            }

            return _roomView.Model.ImprovementsGrid[x, y];
        }
        
        private RoomImprovement GetFromLimbo( Vector2 gridPosition )
        {
            return GetFromLimbo( ( int )gridPosition.x, ( int )gridPosition.y );
        }

        /// <summary>
        /// Returns the first improvement in the cell. A cell can hold several, because AddToLimbo
        /// rejects only a repeat of the same improvement.
        /// </summary>
        private RoomImprovement GetFromLimbo( int x, int y )
        {
            if ( x < 0 )
            {
                return null;
            }

            if ( y < 0 )
            {
                return null;
            }

            if ( x >= _limbo.GetLength( 0 ) )
            {
                return null;
            }

            if ( y >= _limbo.GetLength( 1 ) )
            {
                return null;
            }

            if ( _limbo[x, y].Count < 1 )
            {
                return null;
            }

            return _limbo[x, y][0];
        }

        /// <summary>
        /// Returns false for out-of-range coordinates or when the improvement is already in that
        /// cell; the same improvement may still sit in another cell.
        /// </summary>
        private bool AddToLimbo( RoomImprovement improvement, int x, int y )
        {
            if ( x < 0 )
            {
                return false;
            }

            if ( y < 0 )
            {
                return false;
            }

            if ( x >= _limbo.GetLength( 0 ) )
            {
                return false;
            }

            if ( y >= _limbo.GetLength( 1 ) )
            {
                return false;
            }

            if ( _limbo[x, y].Contains( improvement ) )
            {
                return false;
            }

            _limbo[x, y].Add( improvement );
            return true;
        }

        /// <summary>
        /// Removes the improvement from the first cell that holds it and stops, returning false
        /// when it is not in the table.
        /// </summary>
        private bool RemoveFromLimbo( RoomImprovement improvement )
        {
            for ( var x = 0; x < _limbo.GetLength( 0 ); x++ )
            {
                for ( var y = 0; y < _limbo.GetLength( 1 ); y++ )
                {
                    if ( _limbo[x, y].Contains( improvement ) )
                    {
                        _limbo[x, y].Remove( improvement );
                        return true;
                    }
                }
            }

            return false;
        }
        
        // Editor and Limo helpers

        private ImprovementEditor FindEditor( RoomImprovement improvement )
        {
            // Matches by reference on the improvement, so at most one editor is expected per
            // improvement.
            foreach ( var editor in _editors )
            {
                if ( editor.Improvement == improvement )
                {
                    return editor;
                }
            }

            return null;
        }

        /// <summary>
        /// Always appends a new editor without checking for an existing one; OnGridClicked calls
        /// FindEditor first to avoid duplicates.
        /// </summary>
        private ImprovementEditor CreateEditor( RoomModel room, RoomImprovement improvement )
        {
            var editor = new ImprovementEditor( room, improvement );
            _editors.Add( editor );
            return editor;
        }

        /// <summary>
        /// Removes only the editor's entry in _editors. The view it used is left for the caller to
        /// free.
        /// </summary>
        private bool DestroyEditor( RoomImprovement improvement )
        {
            var editor = FindEditor( improvement );
            if ( editor == null )
            {
                return false;
            }

            _editors.Remove( editor );
            return true;
        }

        // Selected editor helper

        private void DeselectAllEditors()
        {
            // Deselects every editor whose view is still shown, skipping editors without a view.
            foreach ( var editor in _editors )
            {
                var editorView = _improvementEditorController.Find( model => model == editor );
                if ( editorView == null )
                {
                    continue;
                }

                editorView.Deselect();
            }
        }

        // Event listeners

        private void OnEditorDragEnded( IMessageBusEvent messageBusEvent )
        {
            if ( !( messageBusEvent is ImprovementEditorViewEndDragEvent endDragEvent ) )
            {
                return;
            }
        }

        /// <summary>
        /// A selected improvement is recorded in limbo at the event's X and Y, so a later click on
        /// that cell can find it there.
        /// </summary>
        private void OnEditorSelected( IMessageBusEvent messageBusEvent )
        {
            if ( !( messageBusEvent is ImprovementEditorViewSelectedEvent improvementEditorViewSelectedEvent ) )
            {
                return;
            }

            AddToLimbo( improvementEditorViewSelectedEvent.EditorView.Model.Improvement,
                improvementEditorViewSelectedEvent.X, improvementEditorViewSelectedEvent.Y );
        }

        /// <summary>
        /// On a valid deselect the limbo entry is dropped and the view released. On an invalid one
        /// the improvement stays findable in limbo at the reported cell.
        /// </summary>
        private void OnEditorDeselected( IMessageBusEvent messageBusEvent )
        {
            if ( !( messageBusEvent is ImprovementEditorViewDeselectedEvent improvementEditorViewDeselectedEvent ) )
                return;
            
            if ( improvementEditorViewDeselectedEvent.IsPositionValid )
            {
                RemoveFromLimbo( improvementEditorViewDeselectedEvent.EditorView.Model.Improvement );
                _improvementEditorController.FreeView( improvementEditorViewDeselectedEvent.EditorView );
            }
            else
            {
                AddToLimbo( improvementEditorViewDeselectedEvent.EditorView.Model.Improvement,
                    improvementEditorViewDeselectedEvent.X, improvementEditorViewDeselectedEvent.Y );
            }

        }

        /// <summary>
        /// Each subscription here has a matching removal in UnsubscribeInternal; the two lists must
        /// stay paired so handlers are not left attached.
        /// </summary>
        protected override void SubscribeInternal()
        {
            _messageBus.Subscribe<ImprovementEditorViewEndDragEvent>( OnEditorDragEnded );
            _messageBus.Subscribe<ImprovementEditorViewSelectedEvent>( OnEditorSelected );
            _messageBus.Subscribe<ImprovementEditorViewDeselectedEvent>( OnEditorDeselected );
            _messageBus.Subscribe<ImprovementEditorViewPositionChangedEvent>( OnEditorPositionChanged );

            _rotationButton.onClick.AddListener( OnRotateButtonClick );
            _saveButton.onClick.AddListener( OnSaveChangesButtonClicked );
            _cancelButton.onClick.AddListener( OnCancelChangesButtonClicked );
        }
        
        protected override void UnsubscribeInternal()
        {
            _messageBus.UnSubscribe<ImprovementEditorViewEndDragEvent>( OnEditorDragEnded );
            _messageBus.UnSubscribe<ImprovementEditorViewSelectedEvent>( OnEditorSelected );
            _messageBus.UnSubscribe<ImprovementEditorViewDeselectedEvent>( OnEditorDeselected );
            _messageBus.UnSubscribe<ImprovementEditorViewPositionChangedEvent>( OnEditorPositionChanged );

            _rotationButton.onClick.RemoveListener( OnRotateButtonClick );
            _saveButton.onClick.RemoveListener( OnSaveChangesButtonClicked );
            _cancelButton.onClick.RemoveListener( OnCancelChangesButtonClicked );
        }
        
        /// <summary>
        /// Maps the viewport point (0 to 1 on each axis) onto this rect centered on its middle,
        /// then adds 250 to y. For example, in an 800x600 rect, viewport (0.5, 0.5) gives (0, 250),
        /// and viewport (1, 0) gives (400, -50).
        /// </summary>
        private Vector2 WorldToUIPoint(Vector3 position)
        {
            Vector3 viewportPoint = _camera.WorldToViewportPoint( position );
            
            var size = _rectTransform.rect.size;
            Vector2 proportionalPosition = new Vector2( viewportPoint.x * size.x - size.x * 0.5f,viewportPoint.y * size.y - size.y * 0.5f +250 );
            return proportionalPosition;
        }
    }
}
